/*
 * Defines the numeric result type that the IOKit P/Invoke signatures return and a two-field layout
 * for a device's vendor and product numbers.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace UsbMonitoring
{
    /// <summary>
    /// The underlying type is uint, so a native result converts with no sign change. Only Success
    /// is named by meaning. Values not listed, such as 715 or 732, still cast to this type but
    /// print as plain numbers.
    /// </summary>
    internal enum IoReturn : uint
    {
        Success = 0,
        Code700 = 700,
        Code701 = 701,
        Code702 = 702,
        Code703 = 703,
        Code704 = 704,
        Code705 = 705,
        Code706 = 706,
        Code707 = 707,
        Code708 = 708,
        Code709 = 709,
        Code710 = 710,
        Code711 = 711,
        Code712 = 712,
        Code713 = 713,
        Code714 = 714,
        Code716 = 716,
        Code717 = 717,
        Code718 = 718,
        Code719 = 719,
        Code720 = 720,
        Code721 = 721,
        Code722 = 722,
        Code723 = 723,
        Code724 = 724,
        Code725 = 725,
        Code726 = 726,
        Code727 = 727,
        Code728 = 728,
        Code729 = 729,
        Code730 = 730,
        Code731 = 731,
        Code733 = 733,
        Code734 = 734,
        Code735 = 735,
        Code736 = 736,
        Code737 = 737,
        Code738 = 738,
        Code739 = 739,
        Code740 = 740,
        Code741 = 741,
        Code742 = 742,
        Code743 = 743,
        Code744 = 744,
        Code745 = 745,
        Code746 = 746,
        Code747 = 747,
        Code748 = 748,
        Code749 = 749,
        Code750 = 750,
        Code751 = 751,
        Code752 = 752,
        Code1 = 1,
    }

    /// <summary>
    /// Sequential layout keeps VendorId before ProductId in memory. Both fields are int, wide
    /// enough for the UInt16 values that GetVendorIdHandler and GetProductIdHandler write.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [SuppressMessage("Microsoft.Interoperability", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
    internal struct DeviceIds
    {
        public int VendorId;
        public int ProductId;
    }
}
