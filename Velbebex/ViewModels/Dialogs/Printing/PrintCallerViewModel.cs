using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Common.Types.Printing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;

namespace Velbebex.ViewModels.Dialogs.Printing
{
    /// <summary>
    /// A print of the capture: the print view gives it the page and drawing area, orientation,
    /// header and footer; once it has the footer, the pages are made in the background and added
    /// to PrintOut on the main thread. The stand-in device captures nothing, so the capture is one
    /// blank page.
    /// </summary>
    public class PrintCallerViewModel : ViewModelBase
    {
        private readonly ISynchronizer synchronizer;

        public PrintCallerViewModel(ISynchronizer synchronizer, string deviceSerial, string deviceVariant)
        {
            this.synchronizer = synchronizer;
            DeviceSerial = deviceSerial;
            DeviceVariant = deviceVariant;
            Timestamp = DateTime.Now;
            SetLandscape = new ActionCommand(() => IsLandscape = true);
            SetHeader = new ActionCommand<PrintHeaderComponents>(header => Header = header);
            SetFooter = new ActionCommand<PrintFooterComponents>(footer =>
            {
                Footer = footer;
                synchronizer.InvokeInBackground(MakePages, nameof(MakePages));
            });
        }

        public string DeviceSerial { get; }

        public string DeviceVariant { get; }

        public DateTime Timestamp { get; }

        public int PageCount => 1;

        public ObservableCollection<PrintOutViewModel> PrintOut { get; } = new ObservableCollection<PrintOutViewModel>();

        public bool IsLandscape { get; private set; }

        public RectangleF DrawArea { get; set; }

        public SizeF PageSize { get; set; }

        public PrintHeaderComponents Header { get; private set; }

        public PrintFooterComponents Footer { get; private set; }

        public ICommand SetLandscape { get; }

        public ICommand SetHeader { get; }

        public ICommand SetFooter { get; }

        private void MakePages()
        {
            var size = PageSize;
            var pages = new PrintOutViewModel[PageCount];
            for (int i = 0; i < pages.Length; i++)
                pages[i] = new PrintOutViewModel(new PageImage((int)size.Width, (int)size.Height), size);
            synchronizer.InvokeOnMainThread(() =>
            {
                foreach (var page in pages)
                    PrintOut.Add(page);
            });
        }

        /// <summary>
        /// A page's pixels, released once they have been drawn.
        /// </summary>
        private sealed class PageImage : IImage, IDisposable
        {
            private byte[] pixels;

            public PageImage(int width, int height)
            {
                Width = width;
                Height = height;
                pixels = new byte[width * height * 4];
            }

            public int Width { get; }

            public int Height { get; }

            public byte[] GetPixelData() => pixels ?? new byte[0];

            public void Dispose() => pixels = null;
        }
    }
}
