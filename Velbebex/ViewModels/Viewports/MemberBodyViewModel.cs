using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Viewports
{
    /// <summary>
    /// The body of a viewport member: the content it shows, whether it is shown and whether it
    /// asks to fill the screen.
    /// </summary>
    public abstract class MemberBodyViewModel : ViewModelBase
    {
        private bool _isVisible = true;
        private bool _shouldFullscreen;

        protected MemberBodyViewModel(object memberContent)
        {
            MemberContent = memberContent;
        }

        public object MemberContent { get; }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public bool ShouldFullscreen
        {
            get => _shouldFullscreen;
            set => SetProperty(ref _shouldFullscreen, value);
        }
    }
}
