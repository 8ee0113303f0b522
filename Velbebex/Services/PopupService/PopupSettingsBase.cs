using System.Collections.Generic;

namespace Velbebex.Services.PopupService
{
    public abstract class PopupSettingsBase : IPopupSettings
    {
        /// <summary>
        /// Title bar, lock, maximize, pop out and close-pops-down default on; the offset is 0 and
        /// the other flags off.
        /// </summary>
        protected PopupSettingsBase()
        {
            Positions = new List<IPopupPosition>();
            HasTitleBar = true;
            TitleIsResourceId = true;
            CanLock = true;
            CanMaximize = true;
            CanPopOut = true;
            ClosePopsDown = true;
        }

        protected PopupSettingsBase(IPopupSettings other)
        {
            // The list is copied, so adding placements to one settings leaves the other alone; the
            // placement objects themselves are shared.
            Positions = new List<IPopupPosition>(other.Positions ?? new List<IPopupPosition>());
            OffsetFromParent = other.OffsetFromParent;
            UseParentWidth = other.UseParentWidth;
            MustCloseToPopDown = other.MustCloseToPopDown;
            HasTitleBar = other.HasTitleBar;
            TitleIsResourceId = other.TitleIsResourceId;
            CanLock = other.CanLock;
            CanMaximize = other.CanMaximize;
            CanPopOut = other.CanPopOut;
            ClosePopsDown = other.ClosePopsDown;
        }

        public IList<IPopupPosition> Positions { get; set; }
        public int OffsetFromParent { get; set; }
        public bool UseParentWidth { get; set; }
        public bool MustCloseToPopDown { get; set; }
        public bool HasTitleBar { get; set; }
        public bool TitleIsResourceId { get; set; }
        public bool CanLock { get; set; }
        public bool CanMaximize { get; set; }
        public bool CanPopOut { get; set; }
        public bool ClosePopsDown { get; set; }
    }
}
