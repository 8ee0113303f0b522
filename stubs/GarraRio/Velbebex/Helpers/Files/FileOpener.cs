// Stand-in for the engine's launch file opener; its member name is the engine's own.
using System;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.SaveLoad;

namespace Velbebex.Helpers.Files
{
    public static class FileOpener
    {
        /// <summary>
        /// Loads each path given at launch; a null or empty entry means no file was given. For
        /// each file loaded, setupDialogs is told its path.
        /// </summary>
        public static void a(string[] paths, Action<string> setupDialogs, Jp jp)
        {
            foreach (var path in paths)
            {
                if (string.IsNullOrEmpty(path))
                    continue;
                GarraRioFileType fileType;
                if (jp.eo.es(LoadFileSettings.CreateDefault(path), out fileType))
                    setupDialogs?.Invoke(path);
            }
        }
    }
}
