// Stand-in for the engine's file types: the stand-in tells a loaded file from none.
namespace Velbebex.GarraRio.Reactive.SaveLoad
{
    public enum GarraRioFileType
    {
        Unknown,
        Data
    }
}
