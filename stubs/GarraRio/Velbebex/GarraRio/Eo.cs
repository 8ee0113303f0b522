// Stand-in for the engine's file loader reached as Bootstrap.b().bt.jp.eo; member names are the engine's own.
using System.IO;
using Velbebex.GarraRio.Reactive.SaveLoad;

namespace Velbebex.GarraRio
{
    public partial class Eo
    {
        /// <summary>
        /// The settings of the last file loaded, held as given.
        /// </summary>
        public LoadFileSettings Loaded { get; private set; }

        /// <summary>
        /// Loads the file the settings name. A missing file is not loaded and gives
        /// <see cref="GarraRioFileType.Unknown"/>.
        /// </summary>
        public bool es(LoadFileSettings settings, out GarraRioFileType fileType)
        {
            if (settings == null || string.IsNullOrEmpty(settings.Path) || !File.Exists(settings.Path))
            {
                fileType = GarraRioFileType.Unknown;
                return false;
            }
            Loaded = settings;
            fileType = GarraRioFileType.Data;
            return true;
        }
    }
}
