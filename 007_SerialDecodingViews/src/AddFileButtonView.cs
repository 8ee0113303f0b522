/*
 * Shows one themed button that fills a fixed-width view. The button's title follows the view
 * model's Name, its enabled state follows IsDataAvailable, and clicking it runs the
 * CreateReferenceWaveform command. The constructor builds the button, lays it out and binds it
 * before calling Invalidate on the view model. The button and its bindings sit in one
 * CompositeDisposable that is released on dispose.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.ReferenceWaveforms;
using Foundation;

namespace SerialDecodingViews
{
    public class AddFileButtonView : NSView
    {
        private readonly CompositeDisposable _disposable = new CompositeDisposable();
        private static readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
        private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");
        private readonly ReferenceWaveformAddFileButtonViewModel _viewModel;
        private ThemedButton3 _button;

        public AddFileButtonView(ReferenceWaveformAddFileButtonViewModel viewModel)
        {
            _viewModel = viewModel;
            // Keep this order: the constraints and the bindings both use _button, so AddSubViews
            // must create it first.
            AddSubViews();
            AddConstraints();
            AddBindings();
            _viewModel.Invalidate();
        }

        private void AddSubViews()
        {
            _button = new ThemedButton3
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = String.Empty
            };

            // The button is owned by _disposable, so disposing the view disposes the button too.
            _disposable.Add(_button);
            AddSubview(_button);
        }

        private void AddConstraints()
        {
            // The button is centred and sized to match the view, and the view is 72 points wide
            // and at least 10 tall, so the button gets the same size.
            AddConstraints(new[]
            {
                _button.CenterXAnchor.ConstraintEqualTo(CenterXAnchor),
                _button.CenterYAnchor.ConstraintEqualTo(CenterYAnchor),
                _button.WidthAnchor.ConstraintEqualTo(WidthAnchor),
                _button.HeightAnchor.ConstraintEqualTo(HeightAnchor),
                WidthAnchor.ConstraintEqualTo(72),
                HeightAnchor.ConstraintGreaterThanOrEqualTo(10)
            });
        }

        private void AddBindings()
        {
            _disposable.Add(_button.AttachPropertyUp(() => _button.Title, _viewModel, () => _viewModel.Name));
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.IsDataAvailable, OnIsDataAvailableChanged));
            // Clicked is a plain event and is not tracked by _disposable, so Dispose has to
            // unsubscribe it separately.
            _button.Clicked += OnButtonClicked;
        }

        private void OnButtonClicked(object sender, EventArgs e)
        {
            // The command takes no parameter here, so null is passed.
            _viewModel.CreateReferenceWaveform.Execute(null);
        }

        private void OnIsDataAvailableChanged(bool value)
        {
            _button.Enabled = value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribe before _disposable disposes the button that raises this event.
                _button.Clicked -= OnButtonClicked;
                _disposable.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
