using System;
using System.Linq;
using System.Reactive.Disposables;
using AppKit;

namespace SerialDecodingViews {
    /// <summary>
    /// Only HWCheckbox is active at first; HWTransition is built here but added only when
    /// RaiseClicked runs.
    /// </summary>
    public abstract class ConstrainedButton : ThemedButton3 {
        public ConstrainedButton() {
            HWCheckbox = NSLayoutConstraint.Create(this, (NSLayoutAttribute)ConstantTable.a(2), (NSLayoutRelation)ConstantTable.a(0), ConstantTable.a(3), ConstantTable.a(97));
            AddConstraint(HWCheckbox);
            HWTransition = NSLayoutConstraint.Create(this, (NSLayoutAttribute)ConstantTable.a(2), (NSLayoutRelation)ConstantTable.a(0), ConstantTable.a(3), ConstantTable.a(43));
        }

        /// <summary>
        /// Enters the image-only mode. Calling it again keeps the saved caption, because an empty
        /// Title is never saved.
        /// </summary>
        public void RaiseClicked() {
            if (!string.IsNullOrEmpty(Title))
            {
                _HWTitle = Title;
            }

            // HWView is still false here, so the empty caption reaches base.Title; it must be set
            // before line 35.
            Title = "";

            // The Contains checks keep each constraint from being added twice or removed when
            // absent.
            if (Constraints.Contains(HWCheckbox)) {
                RemoveConstraint(HWCheckbox);
            }

            if (!Constraints.Contains(HWTransition)) {
                AddConstraint(HWTransition);
            }

            ImagePosition = (NSCellImagePosition)ConstantTable.a(3);
            HWView = true;
        }

        public void ExitCompactMode() {
            // With no saved caption there is nothing to restore, so the mode is left unchanged.
            if (_HWTitle == null) {
                return;
            }

            // Must come before the Title assignment, or the setter would hold the caption back
            // again.
            HWView = false;

            Title = _HWTitle;
            _HWTitle = null;

            if (Constraints.Contains(HWTransition)) {
                RemoveConstraint(HWTransition);
            }

            if (!Constraints.Contains(HWCheckbox)) {
                AddConstraint(HWCheckbox);
            }

            ImagePosition = (NSCellImagePosition)ConstantTable.a(1);
        }

        public nfloat PrimaryConstant
        {
            get { return HWCheckbox.Constant; }
            set { HWCheckbox.Constant = value; }
        }

        public nfloat ForcesRedraw
        {
            get { return HWTransition.Constant; }
            set { HWTransition.Constant = value; }
        }

        public override string Title
        {
            get { return base.Title; }
            set
            {
                // While HWView is true, a non-empty caption is kept in _HWTitle for
                // ExitCompactMode and not shown.
                if(!string.IsNullOrEmpty(value)) {
                    _HWTitle = value;
                }

                if (HWView)
                {
                    return;
                }
                base.Title = value;
            }
        }

        private string _HWTitle = null;
        private bool HWView = false;

        private NSLayoutConstraint HWTransition;
        private NSLayoutConstraint HWCheckbox;

        private readonly CompositeDisposable dip = new CompositeDisposable();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                dip.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
