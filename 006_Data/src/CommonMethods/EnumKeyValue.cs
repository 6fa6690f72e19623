/*
 * Read-only pair of a key object and its text, set once by a constructor; the one-string
 * constructor uses that string as both.
 */
using System.ComponentModel.Design;

namespace Data.CommonMethods
{
    public class EnumKeyValue
    {
        object _key;

        public object Key
        {
            get { return _key; }
        }
        string _value;

        public string Value
        {
            get { return _value; }
        }
        /// <summary>
        /// The text comes first and the key second.
        /// </summary>
        public EnumKeyValue(string value, object key)
        {
            _key = key;
            _value = value;
        }   
        public EnumKeyValue(string KeyAndValue)
        {
            _key = KeyAndValue;
            _value = KeyAndValue;
        }   
    }
}
