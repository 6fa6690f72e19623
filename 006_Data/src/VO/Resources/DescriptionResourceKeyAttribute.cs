using System;
using System.Linq;
 
namespace Data.VO.Resources
{
	public class DescriptionResourceKeyAttribute : System.Attribute
	{
		private string _descriptionKey;
		/// <summary>
		/// DescriptionResourceClass type.
		/// </summary>
		private Type _descriptionResourceClass;

		/// <summary>
		/// With this constructor both key and resource class start null, so Description throws
		/// until DescriptionResourceClass is set.
		/// </summary>
		public DescriptionResourceKeyAttribute()
		{
		}

		/// <summary>
		/// Description Key already qualified with the resource class name. If you want
		/// to pass the class and key without qualifying it, than use the other constructor
		/// with two parameter - class type and description key name.
		/// </summary>
		/// <param name="decriptionKey">strong typed description key name.</param>
		public DescriptionResourceKeyAttribute(string decriptionKey) 
		{
			_descriptionKey = decriptionKey;
		}

		/// <summary>
		/// Description Key name, without qualifiing it with the resource class name.
		/// </summary>
		/// <param name="descriptionClass"><see cref="Type"/> object of the resource class.</param>
		/// <param name="decriptionKey">strong typed description key name.</param>
		public DescriptionResourceKeyAttribute(Type descriptionClass, string decriptionKey) 
		{
			_descriptionKey = decriptionKey;
			_descriptionResourceClass = descriptionClass;
		}

		/// <summary>
		/// Description Key (uniqui value) for this resource attribute to get the
		/// value from the specified resource.
		/// </summary>
		public  string DescriptionKey
		{
			get { return _descriptionKey; }
			set { _descriptionKey = value; }
		}

		/// <summary>
		/// DescriptionResourceClass type.
		/// </summary>
		public Type DescriptionResourceClass
		{
			get{ return _descriptionResourceClass; }
			set{ _descriptionResourceClass = value; }
		}

		private string _description;
		public string Description
		{
			set{_description=value;}
            // An explicitly set description wins; otherwise the text is read by key from the
            // resource class, and a non-string result comes back as null.
            get
            {
				if (!string.IsNullOrEmpty(_description))
                {
					return _description;
				}

				// Checked only after the explicit value, so a set description works with no
				// resource class.
				if (DescriptionResourceClass == null)
				{
					throw new System.InvalidOperationException("Description property can be used only if descriptionClass is specified.");
				}

				return Reflector2.GetStaticData(DescriptionResourceClass, DescriptionKey) as string;
			}
		}

	}
}
