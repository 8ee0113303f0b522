using System.Collections.Generic;

namespace Velbebex.Services.PopupService
{
    public interface IPopupSettings
    {
        /// <summary>
        /// The placements to try, in order; the first that keeps the popup on the screen is used.
        /// </summary>
        IList<IPopupPosition> Positions { get; set; }
        int OffsetFromParent { get; set; }
        bool UseParentWidth { get; set; }
        bool MustCloseToPopDown { get; set; }
        bool HasTitleBar { get; set; }
        bool TitleIsResourceId { get; set; }
        bool CanLock { get; set; }
        bool CanMaximize { get; set; }
        bool CanPopOut { get; set; }
        bool ClosePopsDown { get; set; }
    }
}
