/*
 * Property attributes carrying range, empty-value and display-format metadata for float, double
 * and decimal values; nothing here enforces them, so whatever reads them by reflection applies the
 * rules.
 */
using System;

namespace Data.Validation
{
    /// <summary>
    /// based on Single datatype
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    [Serializable]
    public class FloatAttribute : Attribute
    {
        /// <summary>
        /// The range spans the whole Single type until MinValue or MaxValue is set.
        /// </summary>
        private float _minValue = Single.MinValue;
        private float _maxValue = Single.MaxValue;
        /// <summary>
        /// Empty values are allowed unless AllowEmpty is set to false; DefaultValueIfEmpty is 0
        /// unless set.
        /// </summary>
        private bool _allowEmpty = true;
        private float _defaultValueIfEmpty;

        public FloatAttribute() { }

        public float MinValue { get => _minValue; set => _minValue = value; }
        public float MaxValue { get => _maxValue; set => _maxValue = value; }
        public bool AllowEmpty { get => _allowEmpty; set => _allowEmpty = value; }
        public float DefaultValueIfEmpty { get => _defaultValueIfEmpty; set => _defaultValueIfEmpty = value; }
    }
    /// <summary>
    /// based on Double datatype
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    [Serializable]
    public class DoubleAttribute : Attribute
    {
        /// <summary>
        /// Bounds start at Single's limits, about ±3.4e38, rather than Double's wider ones.
        /// </summary>
        private double _minValue = Single.MinValue;
        private double _maxValue = Single.MaxValue;
        private bool _allowEmpty = true;
        private double _defaultValueIfEmpty;

        public DoubleAttribute() { }

        public double MinValue { get => _minValue; set => _minValue = value; }
        public double MaxValue { get => _maxValue; set => _maxValue = value; }
        public bool AllowEmpty { get => _allowEmpty; set => _allowEmpty = value; }
        public double DefaultValueIfEmpty { get => _defaultValueIfEmpty; set => _defaultValueIfEmpty = value; }
    }
    /// <summary>
    /// based on Decimal datatype, exposed as Double values
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    [Serializable]
    public class DecimalAttribute : Attribute
    {
        /// <summary>
        /// Stored as decimal but read and written as double, so the default bounds of about ±7.9e28
        /// come back only approximately.
        /// </summary>
        private decimal _minValue = decimal.MinValue;
        private decimal _maxValue = decimal.MaxValue;
        private bool _allowEmpty = true;
        private decimal _defaultValueIfEmpty;

        public DecimalAttribute() { }

        /// <summary>
        /// Setting a double outside the decimal range, such as 1e30, makes Convert.ToDecimal throw
        /// OverflowException.
        /// </summary>
        public double MinValue { get => Convert.ToDouble(_minValue); set => _minValue = Convert.ToDecimal(value); }
        public double MaxValue { get => Convert.ToDouble(_maxValue); set => _maxValue = Convert.ToDecimal(value); }
        public bool AllowEmpty { get => _allowEmpty; set => _allowEmpty = value; }
        public double DefaultValueIfEmpty { get => Convert.ToDouble(_defaultValueIfEmpty); set => _defaultValueIfEmpty = Convert.ToDecimal(value); }
    }


    /// <summary>
    /// Attribute to store format for displaying/printing data
    /// </summary>
    /// <seealso cref="Attribute" />
    public class FormatAttribute : Attribute
    {
        private decimal _format;
        /// <summary>
        /// The int is widened to decimal; with no AttributeUsage the defaults apply, so it fits any
        /// target once per member.
        /// </summary>
        public FormatAttribute(int format)
        {
            _format = format;
        }
        public decimal Format { get => _format; set => _format = value; }
    }
}
