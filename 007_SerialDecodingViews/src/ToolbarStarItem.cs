/*
 * Star toolbar button that shows one icon when selected and enabled and another icon otherwise.
 * Each change to selection or enabled state sends DrawTheme to the main thread through the
 * resolved synchronizer.
 */
namespace SerialDecodingViews
{
    using AppKit;
    using CoreGraphics;
    using Velbebex.MVVM.Interfaces;
    using Velbebex.MVVM.IoC;

    public class ToolbarStarItem : ThemedButton3
    {
        private string unselectedIconName;
        private string selectedIconName;
        private ISynchronizer synchronizer;
        private bool isSelected;

        public ToolbarStarItem()
        {
            this.unselectedIconName = "Toolbars.StarUnselect.Image";
            this.selectedIconName = "Toolbars.Star.Image";

            // Must be resolved before Create, because Create calls ChangeTheme, which uses it.
            synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
            this.Create();
        }

        void Create()
        {
            this.TranslatesAutoresizingMaskIntoConstraints = false;

            this.Title = "";
            this.BorderWidth = 0;

            this.ImageSize = new CGSize(ConstantTable.GetFloat(49), ConstantTable.GetFloat(49));
            this.ImagePosition = (NSCellImagePosition)(long)ConstantTable.GetInt32(3);
 
            this.ChangeTheme();
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                // Setting the current value again does nothing, so no redundant redraw is queued.
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    this.ChangeTheme();
                }
            }
        }

        void ChangeTheme()
        {
            // Icon updates are queued on the main thread, so ChangeTheme can be called from any
            // thread.
            synchronizer.InvokeOnMainThread(this.DrawTheme);
        }

        public void SetEnabled(bool enable)
        {
            this.Enabled = enable;
            this.ChangeTheme();
        }

        void DrawTheme()
        {
            // A selected but disabled button falls back to the unselected icon.
            if (this.isSelected)
            {
                if (this.Enabled) this.IconName = this.selectedIconName;
                else this.IconName = this.unselectedIconName;
            }
            else
            {
                this.IconName = this.unselectedIconName;
            }
        }
    }
}
