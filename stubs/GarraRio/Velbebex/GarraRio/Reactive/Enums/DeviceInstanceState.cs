// Stand-in for the engine's device states: the life of a scope device, from made to closed or failed.
namespace Velbebex.GarraRio.Reactive.Enums
{
    public enum DeviceInstanceState
    {
        Created,
        Idle,
        Loading,
        Opening,
        Ready,
        Running,
        Capturing,
        Closing,
        Closed,
        Disconnected,
        LoadFailed,
        NormalisingFailed,
        PingFailed,
        PowerSupplyUndetected,
        Unsupported,
        Open,
        Recovering,
    }
}
