/*
 * Light categories from switched up to tunable colour, and two colour modes.
 */
namespace SOLNOTEC.BaseClass
{
    public enum SOLNOTECLightCat
    {
        switched,
        dimmable,
        dimmableTunable,
        colorHSV,
        colorHSVTunable
    }

    public enum SOLNOTECLightMode
    {
        hsv,
        cct
    }
}
