using Velbebex.MVVM.Base;

namespace Velbebex.Services.PopupService
{
    public interface IPopupService
    {
        /// <summary>
        /// Shows the view of the view model in a popup placed by the relation.
        /// </summary>
        void ShowPopup(ViewModelBase vm, IPopupSettings settings, PopupRelation popupRelation = PopupRelation.None);

        /// <summary>
        /// Shows the body in a new popup window placed by the settings; null when no placement
        /// fits.
        /// </summary>
        IPopupWindow ShowPopupWindow(object body, IPopupSettings settings);

        void PopDown(IPopupWindow popup);
    }
}
