// Stand-in host: units are kept by index but values pass unchanged.
namespace Syrofen.Support.Units
{
    public class UnitConversionManager
    {
        private static readonly UnitConversionManager s_current = new UnitConversionManager();

        public static UnitConversionManager Current
        {
            get { return s_current; }
        }

        public UnitIndex UnitIndexFor(Unit aUnit)
        {
            return aUnit.Index;
        }

        public enum UnitIndex
        {
            fldUnitless,
            FEET,
            FEET_ID = FEET,
            METERS
        }
    }
}
