// Stand-in for the engine's stages of recovering a lost device.
namespace Velbebex.GarraRio.Reactive.Enums
{
    public enum DeviceRecoveryStage
    {
        Lost,
        Disconnected,
        Waiting,
        Searching,
        Reconnecting,
        Reopening,
        Reopened,
        Failed
    }
}
