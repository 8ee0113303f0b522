/*
 * Shows a probe's localized long name above a zero-offset button and ties both to a probe option
 * view model. The constructor invalidates the model, builds the two subviews with Auto Layout,
 * then installs the bindings, which need those controls to exist. The view's visibility follows
 * the model's IsAvailable through a private property that hides the view and swaps bottom
 * constraints, so a hidden row takes zero height. Subviews and binding subscriptions all go into
 * one CompositeDisposable, which is released on dispose.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.ViewModels.ChannelOptions.Probes;

namespace SerialDecodingViews
{
    public class VelbebexConnectProbeView : NSView
    {
        private readonly VelbebexConnectProbeOptionViewModel _probe;
        private ThemedTextField2 _deviceProbeName;
        private ThemedButton3 _zeroProbe;

        /// <summary>
        /// Holds both subviews and every binding handle from InitializeBindings; disposing it ends
        /// all of them at once.
        /// </summary>
        private System.Reactive.Disposables.CompositeDisposable _disposables =
            new System.Reactive.Disposables.CompositeDisposable();
        /// <summary>
        /// Pins the button's bottom to the view's bottom, so the view's height follows its content;
        /// it is active only while the row is visible.
        /// </summary>
        private NSLayoutConstraint _zeroOffsetLayoutConstraint;
        /// <summary>
        /// Sets the view's bottom equal to its own top, forcing zero height while hidden. Neither
        /// this nor the constraint above is added in CreateControls; only the IsRowVisible setter
        /// adds them.
        /// </summary>
        private NSLayoutConstraint _removeZeroOffsetLayoutConstraint;

        public VelbebexConnectProbeView(VelbebexConnectProbeOptionViewModel probe)
        {
            _probe = probe;
            _probe.Invalidate();
            CreateControls();
            InitializeBindings();
        }
        
        private void CreateControls()
        {
            _deviceProbeName = new ThemedTextField2
            {
                Alignment = NSTextAlignment.Left,
                Highlighted = false,
                Editable = false,
                DrawsBackground = false,
                Bordered = false,
                Font = AppFonts.SystemFontExtraSmall
            };
            _disposables.Add(_deviceProbeName);
            AddSubview(_deviceProbeName);
            _zeroProbe = new ThemedButton3();
            _disposables.Add(_zeroProbe);
            AddSubview(_zeroProbe);

            // Switched off so the explicit constraints below are the only layout rules;
            // autoresizing-mask constraints would otherwise conflict with them.
            foreach(var subview in Subviews)
                subview.TranslatesAutoresizingMaskIntoConstraints = false;

            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_deviceProbeName, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_deviceProbeName, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_deviceProbeName, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_zeroProbe, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _deviceProbeName, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_zeroProbe, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_zeroProbe, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0)
            });
            
            _zeroOffsetLayoutConstraint = NSLayoutConstraint.Create(_zeroProbe, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0);
            _removeZeroOffsetLayoutConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0);
        }
        
        private void InitializeBindings()
        {
            _disposables.Add(_zeroProbe.Localize("Toolbars.Probes.ZeroOffset"));

            _disposables.Add(_zeroProbe.BindCommand(_probe.CalibrateProbe));
            
            // Shows the button only when calibration is possible, through
            // OnCalibrationAvailableChanged.
            _disposables.Add(_probe.AttachMethodUp(() => _probe.IsCalibrationAvailable, OnCalibrationAvailableChanged));

            // Copies the model's IsAvailable into IsRowVisible, which both hides the view and
            // swaps its bottom constraint.
            _disposables.Add(
                this.AttachPropertyUp(_probe, () => IsRowVisible, () => _probe.IsAvailable)
            );

            #region Bind device name
            // Builds a localization key from the probe name. For example, a null name gives
            // "Probes.DeviceProbeNoneLongName", and a name "A" gives
            // "Probes.DeviceProbeALongName".
            _disposables.Add(_deviceProbeName.Localize(() => _deviceProbeName.StringValue, _probe, new Expression<Func<object>>[] { () => _probe.ProbeName }, names =>
            {
                if (names == null || names.Length == 0 || names[0] == null)
                    return "Probes.DeviceProbeNoneLongName";
                return  $"Probes.DeviceProbe{names[0]}LongName";
            }));
            #endregion
        }
        
        private void OnCalibrationAvailableChanged(bool isCalibrationAvailable)
        {
            _zeroProbe.Hidden = !isCalibrationAvailable;
        }
        
        private bool IsRowVisible
        {
            get => !Hidden;
            set
            {
                Hidden = !value;

                // Each step is guarded by Constraints.Contains, so setting the same value twice
                // adds nothing twice. In each direction the outgoing constraint is removed before
                // the other one is added, so the two conflicting bottom rules never hold together.
                if (Constraints.Contains(_zeroOffsetLayoutConstraint) && !value)
                    RemoveConstraint(_zeroOffsetLayoutConstraint);
                if (!Constraints.Contains(_removeZeroOffsetLayoutConstraint) && !value)
                    AddConstraint(_removeZeroOffsetLayoutConstraint);
                if (Constraints.Contains(_removeZeroOffsetLayoutConstraint) && value)
                    RemoveConstraint(_removeZeroOffsetLayoutConstraint);
                if (!Constraints.Contains(_zeroOffsetLayoutConstraint) && value)
                    AddConstraint(_zeroOffsetLayoutConstraint);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Bindings and subviews are released only on explicit disposal, before the base view
            // is torn down.
            if (disposing)
                _disposables.Dispose();
            base.Dispose(disposing);
        }
    }
}
