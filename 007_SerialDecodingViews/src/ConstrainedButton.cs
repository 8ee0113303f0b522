/*
 * Switches an abstract button between a normal and a compact layout. EnterCompactMode hides the
 * caption, swaps the normal constraint for the compact one and changes the image position;
 * ExitCompactMode reverses these steps. The Title override and both mode methods share _savedTitle
 * and _isCompact, so a caption assigned while compact is stored rather than shown and appears on
 * exit. NormalConstant and CompactConstant change the two constraints' constants directly.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using AppKit;

namespace SerialDecodingViews {
    /// <summary>
    /// Only _normalConstraint is active at first; _compactConstraint is built here but added only when
    /// EnterCompactMode runs.
    /// </summary>
    public abstract class ConstrainedButton : ThemedButton3 {
        public ConstrainedButton() {
            // Both constraints are built from the same ConstantTable values and differ only in
            // their last argument.
            _normalConstraint = NSLayoutConstraint.Create(this, (NSLayoutAttribute)ConstantTable.a(2), (NSLayoutRelation)ConstantTable.a(0), ConstantTable.a(3), ConstantTable.a(97));
            AddConstraint(_normalConstraint);
            _compactConstraint = NSLayoutConstraint.Create(this, (NSLayoutAttribute)ConstantTable.a(2), (NSLayoutRelation)ConstantTable.a(0), ConstantTable.a(3), ConstantTable.a(43));
        }

        public void EnterCompactMode() {
            // An empty current caption leaves _savedTitle alone, so a second EnterCompactMode
            // call, when the caption is already "", keeps the first saved caption.
            if (!string.IsNullOrEmpty(Title))
            {
                _savedTitle = Title;
            }

            // _isCompact is still false here, so the empty caption reaches base.Title; it must be set
            // before _isCompact is set below.
            Title = "";

            // The Contains checks keep a repeated call from removing an absent constraint or
            // adding one twice.
            if (Constraints.Contains(_normalConstraint)) {
                RemoveConstraint(_normalConstraint);
            }

            if (!Constraints.Contains(_compactConstraint)) {
                AddConstraint(_compactConstraint);
            }

            ImagePosition = (NSCellImagePosition)ConstantTable.a(3);
            _isCompact = true;
        }

        public void ExitCompactMode() {
            // Returns early whenever no caption has been saved, leaving the constraints, image
            // position and _isCompact as they are.
            if (_savedTitle == null) {
                return;
            }

            // Cleared first so the Title assignment below reaches base.Title instead of being held
            // back by the setter.
            _isCompact = false;

            Title = _savedTitle;
            // Cleared after the assignment because the setter has just stored the same caption in
            // _savedTitle again.
            _savedTitle = null;

            if (Constraints.Contains(_compactConstraint)) {
                RemoveConstraint(_compactConstraint);
            }

            if (!Constraints.Contains(_normalConstraint)) {
                AddConstraint(_normalConstraint);
            }

            ImagePosition = (NSCellImagePosition)ConstantTable.a(1);
        }

        public nfloat NormalConstant
        {
            get { return _normalConstraint.Constant; }
            set { _normalConstraint.Constant = value; }
        }

        public nfloat CompactConstant
        {
            get { return _compactConstraint.Constant; }
            set { _compactConstraint.Constant = value; }
        }

        public override string Title
        {
            get { return base.Title; }
            set
            {
                // While _isCompact is true, a non-empty caption is kept in _savedTitle for
                // ExitCompactMode and not shown.
                if(!string.IsNullOrEmpty(value)) {
                    _savedTitle = value;
                }

                if (_isCompact)
                {
                    return;
                }
                base.Title = value;
            }
        }

        private string _savedTitle = null;
        private bool _isCompact = false;

        private NSLayoutConstraint _compactConstraint;
        private NSLayoutConstraint _normalConstraint;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The members of _disposables are released only when disposing is true, not from a
                // finalizer.
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
