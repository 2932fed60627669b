// Stand-in host: numeric formatting; no unit conversion, values pass unchanged.
using System;
using System.Globalization;

namespace Syrofen.Support.Units
{
    /// <summary>
    /// A unit: its label and the index the conversion manager keeps it by.
    /// </summary>
    public class Unit
    {
        public static readonly Unit None = new Unit(string.Empty, UnitConversionManager.UnitIndex.fldUnitless);
        public static readonly Unit UnitlessUnit = new Unit(string.Empty, UnitConversionManager.UnitIndex.fldUnitless);
        public static readonly Unit UnitlessPercent = new Unit("%", UnitConversionManager.UnitIndex.fldUnitless);
        public static readonly Unit Feet = new Unit("ft", UnitConversionManager.UnitIndex.FEET);

        private Unit(string aLabel, UnitConversionManager.UnitIndex aIndex)
        {
            Label = aLabel;
            Index = aIndex;
        }

        public string Label { get; private set; }
        public UnitConversionManager.UnitIndex Index { get; private set; }

        public override string ToString()
        {
            return Label;
        }
    }

    /// <summary>
    /// Formats a number with its decimals and unit label; a percent formatter shows a fraction
    /// as a percentage.
    /// </summary>
    public class NumericFormatter
    {
        public NumericFormatter(int aId, string aName, Unit aUnit, string aFormat, int aDecimals, Unit aStorageUnit, Unit aWorkingUnit, bool aScientific, string aLabel)
        {
            Name = aName;
            Unit = aUnit;
            Decimals = aDecimals;
            Label = aLabel;
        }

        public string Name { get; private set; }
        public Unit Unit { get; private set; }
        public int Decimals { get; private set; }
        public string Label { get; private set; }

        /// <summary>
        /// The unit values are shown in; values are not converted, so it is the stored unit.
        /// </summary>
        public Unit DisplayUnit
        {
            get { return Unit; }
        }

        public string UnitLabel
        {
            get { return Unit == Unit.UnitlessPercent ? "%" : string.Empty; }
        }

        public string Format(object aValue)
        {
            if (!(aValue is double) && !(aValue is int))
            {
                return Convert.ToString(aValue, CultureInfo.CurrentCulture);
            }
            double value = Convert.ToDouble(aValue) * (Unit == Unit.UnitlessPercent ? 100d : 1d);
            return (value.ToString("F" + Decimals, CultureInfo.CurrentCulture) + " " + UnitLabel).Trim();
        }

        /// <summary>
        /// Reads a number typed in the formatter's presentation back to its stored value.
        /// </summary>
        public double Parse(string aText)
        {
            double value = double.Parse(aText.Replace(UnitLabel.Length > 0 ? UnitLabel : "\0", string.Empty).Trim(), CultureInfo.CurrentCulture);
            return Unit == Unit.UnitlessPercent ? value / 100d : value;
        }
    }
}
