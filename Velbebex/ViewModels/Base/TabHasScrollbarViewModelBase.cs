using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Base
{
    /// <summary>
    /// The view model of a tab page, shown in a tab container that may scroll.
    /// </summary>
    public abstract class TabHasScrollbarViewModelBase : ViewModelBase
    {
    }
}
