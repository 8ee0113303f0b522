// Stand-in for the engine's file load settings: it holds the path it is given.
namespace Velbebex.GarraRio.Reactive.SaveLoad
{
    public class LoadFileSettings
    {
        private LoadFileSettings(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public static LoadFileSettings CreateDefault(string path)
        {
            return new LoadFileSettings(path);
        }
    }
}
