using System;

namespace Data.CommonMethods
{
    /// <summary>
    /// Pairs a display name with an enum value. GetValue returns it boxed, so code holding
    /// IEnumClass needs no TEnum.
    /// </summary>
    public class EnumClass<TEnum> : IEnumClass where TEnum : Enum
    {
        public string Name { get; set; }
        public TEnum Value { get; set; }
        public object GetValue() => Value;
        /// <summary>The name, which a list shows for the item when it is given no text field.</summary>
        public override string ToString() => Name;
    }
}
