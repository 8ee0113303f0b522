namespace Velbebex.MVVM.Resources
{
    public static class LocalizerExtensions
    {
        /// <summary>
        /// The text under the key, or the key itself when there is none.
        /// </summary>
        public static string GetString(Localizer localizer, string key)
        {
            return localizer.GetString(key);
        }
    }
}
