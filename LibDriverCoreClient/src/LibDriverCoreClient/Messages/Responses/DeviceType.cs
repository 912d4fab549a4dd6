/*
 * Device kinds, read from the single type byte of each device list record.
 */
namespace LibDriverCoreClient.Messages.Responses
{
    public enum DeviceType
    {
        AlphaNumericDisplay = 0x2,
        GraphicalDisplay = 0x1,
        GenericDevice = 0x3
    }
}
