// Stand-in host: units are kept by index but values pass unchanged.
namespace Syrofen.Support.Units
{
    public class UnitConversionManager
    {
        public enum UnitIndex
        {
            fldUnitless,
            FEET,
            FEET_ID = FEET,
            METERS
        }
    }
}
