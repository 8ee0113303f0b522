/*
 * Shows a single themed button, sized 48 by 22 points, whose title follows the view model's Name
 * and whose enabled state follows IsDataAvailable. Clicking it runs the view model's
 * CreateReferenceWaveform command. The constructor builds the button, lays it out, attaches the
 * bindings and then calls Invalidate on the view model. The button, both bindings and the click
 * handler are all released together in Dispose.
 */
using AppKit;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.ReferenceWaveforms;
using System.Reactive.Disposables;
using System;
using System.Linq.Expressions;
using Velbebex.MVVM.Interfaces;

namespace SerialDecodingViews
{
    public class AddDataSourceButtonView : NSView
    {
        private readonly ReferenceWaveformAddDataSourceButtonViewModel _viewModel;
        private ThemedButton3 _button;
        private readonly CompositeDisposable _disposable = new CompositeDisposable();
        private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");

        /// <summary>
        /// The steps run in this order because CreateConstraints adds _button, which CreateControls
        /// must create first, and CreateBindings attaches to that same button; Invalidate comes
        /// last, once the bindings are attached.
        /// </summary>
        public AddDataSourceButtonView(ReferenceWaveformAddDataSourceButtonViewModel viewModel)
        {
            _viewModel = viewModel;
            CreateControls();
            CreateConstraints();
            CreateBindings();
            _viewModel.Invalidate();
        }


        private void CreateControls()
        {
            // The title starts empty and is filled in by the Name binding in CreateBindings.
            _button = new ThemedButton3()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = "",
                IsCompact = true,
                TextPadding = 14,
                TruncatesTail = true,
                LineBreakMode = NSLineBreakMode.TruncatingMiddle,
            };
        }

        private void CreateConstraints()
        {
            AddSubview(this._button);
            // The button goes into the composite, so disposing this view also disposes the button.
            _disposable.Add(_button);

            // All four edges of the button are pinned to this view with zero offset, so the button
            // fills it. The view itself is fixed at 48 wide and 22 high, which makes the button 48
            // by 22.
            AddConstraints(
                NSLayoutConstraint.Create(_button, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_button, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_button, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_button, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 22),
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 48)
                );
        }

        private void CreateBindings()
        {
            this._disposable.Add(
                this._button.AttachPropertyUp(
                    () => _button.Title,
                    this._viewModel,
                    () => _viewModel.Name));

            // IsDataAvailable drives SetButtonEnabled, so the button is only clickable while the
            // view model reports data.
            this._disposable.Add(_viewModel.AttachMethodUp(
                () => _viewModel.IsDataAvailable,
                SetButtonEnabled));

            _button.Clicked += AddButtonPressed;
        }


        private void AddButtonPressed(object sender, EventArgs e)
        {
            // The command is executed with a null parameter.
            _viewModel.CreateReferenceWaveform.Execute(null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler is removed here because it was attached directly in CreateBindings
                // and is not part of _disposable.
                _button.Clicked -= AddButtonPressed;
                _disposable.Dispose();
            }
            base.Dispose(disposing);
        }

        private static readonly ISynchronizer Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
        private void SetButtonEnabled(bool b)
        {
            _button.Enabled = b;
        }
    }
}
