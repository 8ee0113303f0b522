namespace Velbebex.Common.Dal.Management
{
    /// <summary>
    /// The series of a USB device. The table from product ids to named series did not come with
    /// the code: a recognised device's series is numbered by its product id.
    /// </summary>
    public enum DeviceSeries
    {
        Unknown = -1,
    }
}
