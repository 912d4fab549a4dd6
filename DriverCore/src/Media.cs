/*
 * Backlight and contrast kinds, where None is 0 and the other members take their numbers from
 * DisplayBPP.
 */
namespace DriverCore
{
    public enum eBacklightType : int
    {
        None = 0,
        Mono = (int)DisplayBPP.Monochrome,
        RGB = (int)DisplayBPP.RGB
    }

    public enum eContrastType
    {
        None = 0,
        Mono = (int)DisplayBPP.Monochrome
    }
}
