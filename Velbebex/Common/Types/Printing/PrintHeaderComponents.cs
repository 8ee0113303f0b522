using Velbebex.Common.Types.Drawing.Interfaces;

namespace Velbebex.Common.Types.Printing
{
    /// <summary>
    /// What heads each printed page: the logo and the attribution image.
    /// </summary>
    public class PrintHeaderComponents
    {
        public PrintHeaderComponents(IImage logo, IImage attribution)
        {
            Logo = logo;
            Attribution = attribution;
        }

        public IImage Logo { get; }

        public IImage Attribution { get; }
    }
}
