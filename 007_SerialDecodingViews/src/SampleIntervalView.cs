/*
 * Shows a localized caption on the left and the view model's current SampleInterval as localized
 * text on the right. The constructor runs Setup before BindViewModel because BindViewModel writes
 * into _textField, which Setup creates. BindViewModel fills the field at once and subscribes to
 * later SampleInterval changes, and OnSampleIntervalChanged converts each new value the same way.
 * The label, its localization and the change subscription share one CompositeDisposable, released
 * in Dispose.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.Common.Types.Engineering;
using Velbebex.ViewModels.Timebase.Options;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace SerialDecodingViews
{
    public class SampleIntervalView : NSView
    {
        private readonly TimebaseCurrentSettingsInfoViewModel _viewModel;
        /// <summary>
        /// Resolved from IoC by the given name for each view instance. It turns the resource key
        /// made from a SampleInterval into display text.
        /// </summary>
        private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");

        private readonly CompositeDisposable _disposable = new CompositeDisposable();
        /// <summary>
        /// Null until Setup runs, so any code that touches it must run after Setup.
        /// </summary>
        private ThemedTextField _textField;

        public SampleIntervalView(TimebaseCurrentSettingsInfoViewModel viewModel)
        {
            _viewModel = viewModel;
            Setup();
            BindViewModel();
        }

        private void Setup()
        {
            ThemedTextField label = new ThemedTextField();
            _textField = new ThemedTextField();

            // Disposing the view disposes the caption label too.
            _disposable.Add(label);

            // Keeps the caption in the current language; the subscription ends when the view is
            // disposed.
            _disposable.Add(label.Localize("PropertiesSheet.SampleIntervalLabel"));

            AddSubview(_textField);
            AddSubview(label);

            _disposable.Add(label);

            // The label is pinned left and the text field right, and the two inequalities let a
            // gap open between them without overlap. Both fields have a fixed height of 22, and
            // both tops and bottoms equal this view's, so this view also resolves to a height of
            // 22.
            AddConstraints(
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, _textField, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),
                NSLayoutConstraint.Create(_textField, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, label, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_textField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_textField, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_textField, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_textField, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22));
        }

        private void BindViewModel()
        {
            // The returned subscription is kept so that change notifications stop once the view is
            // disposed.
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.SampleInterval, x => OnSampleIntervalChanged(x)));
            // Writes the current value straight away, using the same key-then-lookup conversion as
            // OnSampleIntervalChanged.
            _textField.StringValue = _localizer.GetString(_viewModel.SampleInterval.ToResourceString());
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposable.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Turns the new value into a resource key with ToResourceString, then looks up its
        /// localized text for display.
        /// </summary>
        private void OnSampleIntervalChanged(EngineeringNumber sampleInterval)
        {
            _textField.StringValue = _localizer.GetString(sampleInterval.ToResourceString());
        }
    }
}
