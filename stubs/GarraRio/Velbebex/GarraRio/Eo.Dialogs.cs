// Stand-in for the engine's file saver reached as Bootstrap.b().bt.jp.eo: the stand-in device captures nothing, so
// what it saves is the file last loaded, or an empty file when none was.
using System.IO;

namespace Velbebex.GarraRio
{
    public partial class Eo
    {
        /// <summary>
        /// Writes the current data to the path; false when the path cannot be written.
        /// </summary>
        public bool Save(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            try
            {
                if (Loaded != null && File.Exists(Loaded.Path))
                    File.Copy(Loaded.Path, path, true);
                else
                    File.WriteAllBytes(path, new byte[0]);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (System.UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
