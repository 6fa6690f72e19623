/*
 * Attribute holding one Type, which is given to the constructor and can be read or replaced
 * through the Type property.
 */
using System;
using System.Resources;

namespace Data.VO.Resources
{
	public class DescriptionResourceClassAttribute : System.Attribute
	{
		private Type _type;

		public DescriptionResourceClassAttribute(Type type) 
		{
			_type = type;
		}

		public Type Type
		{
			get { return _type; }
			set { _type = value; }
		}
		
     }
}
