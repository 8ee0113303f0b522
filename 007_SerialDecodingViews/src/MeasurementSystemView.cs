/*
 * Builds a settings panel with a localized caption above one group of three two-way bound buttons,
 * one each for the default, metric and imperial measurement modes. Each button is tied to its own
 * select command and selected-state property on the view model. The constructor builds and lays
 * out the controls first and then invalidates the view model. The label, its localization result
 * and the button group all go into one composite disposable, which is released when the view is
 * disposed.
 */
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Settings;

namespace SerialDecodingViews
{
    public class MeasurementSystemView : NSView
    {   
        #region Private fields

        /// <summary>
        /// Supplied by the caller and shared by all three button bindings; it is not disposed here.
        /// </summary>
        private readonly SettingsMeasurementSystemViewModel _viewModel;
        /// <summary>
        /// Collects the label, its localization result and the button group so that Dispose
        /// releases them together.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();
        
        #endregion
    
        #region Constructor

        public MeasurementSystemView(SettingsMeasurementSystemViewModel viewModel)
        {
            _viewModel = viewModel;
            
            Initialize();

            // This runs only after Initialize, so the button bindings created there already exist
            // when the view model is invalidated.
            _viewModel.Invalidate();
        }
        
        private void Initialize()
        {
            var label = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFontMedium
            };

            // The label and the value returned by Localize both go into the composite, so they are
            // released with this view.
            _disposable.Add(label);
            _disposable.Add(label.Localize("Toolbars.Settings.Preferences.MeasurementSystemLabel"));
            
            AddSubview(label);

            // The three Bind calls below differ only in command, selection property, text key and
            // two of the boolean arguments. The first of those is set only for the default button
            // and the second only for the imperial button.
            var buttons = new BoundView<SettingsMeasurementSystemViewModel>(_viewModel, BindingMode.TwoWay, 3);
            
            var defaultButton = buttons.Bind(_viewModel.SelectDefaultCommand, vm => vm.DefaultModeSelected, "Toolbars.Settings.Preferences.MeasurementSystemDefault", null, null, null, true, true, false, -1, -1);
            var metricButton = buttons.Bind(_viewModel.SelectMetricCommand, vm => vm.MetricModeSelected, "Toolbars.Settings.Preferences.MeasurementSystemMetric", null, null, null, true, false, false, -1, -1);
            var imperialButton = buttons.Bind(_viewModel.SelectImperialCommand, vm => vm.ImperialModeSelected, "Toolbars.Settings.Preferences.MeasurementSystemImperial", null, null, null, true, false, true, -1, -1);

            defaultButton.TextAlignment = NSTextAlignment.Center;
            metricButton.TextAlignment = NSTextAlignment.Center;
            imperialButton.TextAlignment = NSTextAlignment.Center;
            
            _disposable.Add(buttons);

            AddSubview(buttons);
            
            // The label spans the full width at the top. The buttons sit 5 points below it and
            // fill the rest, so the view's height is the label height plus 5 plus the button
            // height.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0.0f),

                NSLayoutConstraint.Create(buttons, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    label, NSLayoutAttribute.Bottom, 1.0f, 5.0f),
                NSLayoutConstraint.Create(buttons, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Bottom, 1.0f, 0.0f),
                NSLayoutConstraint.Create(buttons, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(buttons, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Right, 1.0f, 0.0f)
            });
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // Owned objects are released only when disposing is true. The base teardown runs
            // afterwards in both cases.
            if (disposing)
            {
                _disposable.Dispose();
            }
            
            base.Dispose(disposing);
        }

        #endregion

    }
}
