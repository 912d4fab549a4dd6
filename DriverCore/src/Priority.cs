/*
 * Priority levels, with Exclusive at 255 above all others, and flip effects where Rotate180 (3)
 * equals FlipY | FlipX.
 */
namespace DriverCore
{
    public enum ePriority
    {
        Exclusive = 255,
        Alert = 48,
        AboveNormal = 32,
        Normal = 16,
        Idle = 0
    }

    public enum eSpecialFX
    {
        None = 0,
        FlipY = 1,
        FlipX = 2,
        Rotate180 = 3
    }
}
