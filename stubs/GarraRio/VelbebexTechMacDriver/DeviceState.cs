// Stand-in for the device driver's states of a device found: not known, free to open, or open.
namespace VelbebexTechMacDriver
{
    public enum DeviceState
    {
        UNKNOWN_DEVICE,
        AVAILABLE,
        OPEN
    }
}
