/*
 * Modes for the IR endpoint; MO sends the chosen value as one byte.
 */
namespace LibGX2.Endpoints.IR
{
    public enum IRMode:int
    {
        Vista = 1,
        Disabled = 0
    }
}
