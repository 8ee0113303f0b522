/*
 * Builds a macOS row for one math channel: a clickable container holding a checkbox and a
 * middle-truncated name label, wrapped in a stepper view, plus a save button only when the view
 * model reports InLoadedSection. The constructor creates and constrains the controls, binds them
 * to the view model, and then calls Invalidate. Clicking or activating the container runs the view
 * model's edit or select commands, and the checkbox writes back to Active. Every subscription and
 * event detach goes into one CompositeDisposable, which is released when the view is disposed.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.MathsChannels;

namespace SerialDecodingViews
{
    public class MathLibraryChannelView : NSView
    {
        private readonly MathLibraryChannelViewModel _viewModel;
        /// <summary>
        /// Holds bindings, event detaches and the label; it is disposed once in Dispose(true), so
        /// anything added here lives exactly as long as the view.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Created only when InLoadedSection is true and null otherwise; each use is guarded by
        /// that same flag.
        /// </summary>
        private ThemedButton3 _bin;
        private EllipsizedLabel _channelName;
        private NSButton _checkbox;

        private StepperView _comboBox;

        private readonly float _chipPadding = (float)SpacingMetrics.LeadingInset;
        /// <summary>
        /// Used as the view's fixed width in both IntrinsicContentSize and the width constraint, so
        /// the two always agree.
        /// </summary>
        private readonly int _checkBoxSize = ConstantTable.a(11);
        private readonly int _height = (int)UpDownGroupMetrics.SmallHeight;

        public MathLibraryChannelView(MathLibraryChannelViewModel viewModel)
        {
            _viewModel = viewModel;

            // SetupElements must run before SetupBindings, because the bindings read _checkbox,
            // _channelName and _bin.
            SetupElements();
            SetupBindings();
            // Called after the bindings exist, so any change notifications it raises reach
            // controls that are already bound.
            _viewModel.Invalidate();
        }

        public override CGSize IntrinsicContentSize => new CGSize(_checkBoxSize, _height);

        private void SetupElements()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;

            var labelContainer = new ClickableButton
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Transparent = true
            };

            // The checkbox lives inside labelContainer, so LayoutLabelContainer positions it
            // rather than LayoutElements.
            _checkbox = ControlFactory.MakeCheckBoxButton(_disposables, labelContainer);

            // The label starts with the disabled text colour and is switched to the normal colour
            // below only for a loaded section.
            _channelName = new EllipsizedLabel(AppFonts.SystemFontLarge, ConstantTable.c(14))
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                UsesSingleLineMode = true,
                Font = AppFonts.SystemFontLarge,
                TranslatesAutoresizingMaskIntoConstraints = false,
                TextColor = ThemeColorExtensions.ToNSColor(ThemeArgs.ControlTextDisabledColor),
                TruncateEnabled = true,
                LineBreakMode = NSLineBreakMode.TruncatingMiddle
            };
            _disposables.Add(_channelName);

            labelContainer.AddSubview(_channelName);

            // InLoadedSection is read here, in LayoutElements and in SetupBindings; all three
            // reads must agree for _bin to exist when it is constrained and bound.
            if (_viewModel.InLoadedSection)
            {
                _channelName.TextColor = ThemeColorExtensions.ToNSColor(ThemeArgs.ControlTextColor);
                _bin = ControlFactory.MakeButton(_disposables, this, _height, false);
            }

            // Activated selects the channel and Clicked edits its name; each handler is paired
            // with a disposable that detaches it on dispose.
            labelContainer.Activated += SelectMathMathChannel;
            _disposables.Add(Disposable.Create(() => labelContainer.Activated -= SelectMathMathChannel));

            labelContainer.Clicked += EditChannelName;
            _disposables.Add(Disposable.Create(() => labelContainer.Clicked -= EditChannelName));

            // Must run after the checkbox and label are subviews of the container, because the
            // constraints relate them to it.
            LayoutLabelContainer(labelContainer);

            // The stepper wraps the whole label container and is the view's only direct child
            // apart from _bin; scroll-wheel stepping is turned off.
            _comboBox = new StepperView(labelContainer, false, false, false, true)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                StepsOnScrollWheel = false
            };
            AddSubview(_comboBox);

            LayoutElements();
            ViewLayoutHelpers.LayoutSubviewsRecursively(this);
        }

        private void LayoutElements()
        {
            var box = this;
            // The stepper is pinned to the top, left and bottom, while the view itself gets a
            // fixed size of _checkBoxSize by _height.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_comboBox, NSLayoutAttribute.Top, NSLayoutRelation.Equal, box, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(_comboBox, NSLayoutAttribute.Left, NSLayoutRelation.Equal, box, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(_comboBox, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, box, NSLayoutAttribute.Bottom, 1.0f, 0.0f),
                NSLayoutConstraint.Create(box, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, _checkBoxSize),
                NSLayoutConstraint.Create(box, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, _height),
            });
            if (_viewModel.InLoadedSection)
            {
                // With a save button, the stepper ends 8 points before the button, and the button
                // fills the full height at the right edge with width SecondaryMargin.
                AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(_comboBox, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _bin, NSLayoutAttribute.Left, 1.0f, -8.0f),
                    NSLayoutConstraint.Create(_bin, NSLayoutAttribute.Top, NSLayoutRelation.Equal, box, NSLayoutAttribute.Top, 1.0f, 0.0f),
                    NSLayoutConstraint.Create(_bin, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, box, NSLayoutAttribute.Bottom, 1.0f, 0.0f),
                    NSLayoutConstraint.Create(_bin, NSLayoutAttribute.Right, NSLayoutRelation.Equal, box, NSLayoutAttribute.Right, 1.0f, 0.0f),
                    NSLayoutConstraint.Create(_bin, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, LayoutMetrics.SecondaryMargin),
                });
            }
            else
            {
                // Without a save button, the stepper stretches to the right edge.
                AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(_comboBox, NSLayoutAttribute.Right, NSLayoutRelation.Equal, box, NSLayoutAttribute.Right, 1.0f, 0.0f),
                });
            }
        }

        private void LayoutLabelContainer(NSButton container)
        {
            // The horizontal chain is container left, padding, square checkbox, padding, label,
            // padding, container right; with padding p and image size s, the label starts at 2p +
            // s.
            container.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_checkbox, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, UpDownGroupMetrics.SmallImageHeightAndWidth),
                NSLayoutConstraint.Create(_checkbox, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, container, NSLayoutAttribute.CenterY, 1.0f, 0.0f),
                NSLayoutConstraint.Create(_checkbox, NSLayoutAttribute.Left, NSLayoutRelation.Equal, container, NSLayoutAttribute.Left, 1.0f, _chipPadding),
                NSLayoutConstraint.Create(_checkbox, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, UpDownGroupMetrics.SmallImageHeightAndWidth),
                NSLayoutConstraint.Create(_channelName, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _checkbox, NSLayoutAttribute.Right, 1.0f, _chipPadding),
                NSLayoutConstraint.Create(_channelName, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, container, NSLayoutAttribute.CenterY, 1.0f, 0.0f),
                NSLayoutConstraint.Create(_channelName, NSLayoutAttribute.Right, NSLayoutRelation.Equal, container, NSLayoutAttribute.Right, 1.0f, -_chipPadding),
            });
        }

        private void SelectMathMathChannel(object sender, EventArgs e)
        {
            _viewModel.SelectMathMathChannelCommand.Execute(null);
        }

        private void EditChannelName()
        {
            _viewModel.EditCommand.Execute(null);
        }

        private void SetupBindings()
        {
            ControlFactory.BindTextBoxSimple(_viewModel, _channelName, () => _viewModel.Name, _disposables);
            // CheckboxStatusChanged runs when the checkbox changes and writes its state back to
            // Active.
            ControlFactory.BindCheckButton(_viewModel, _checkbox, () => _viewModel.Active, CheckboxStatusChanged, _disposables);
            ControlFactory.BindBoolAction(_viewModel, () => _viewModel.Selected, SelectedChanged, _disposables);

            if (_viewModel.InLoadedSection)
            {
                // The save button runs SaveToLibraryCommand; the binding is disposed with the
                // view.
                _disposables.Add(CommandBindingExtensions.BindCommand(_bin, _viewModel.SaveToLibraryCommand));
                ControlFactory.LocalizeButton(_bin, "CommonTerms.Save", _disposables);
            }
        }

        private void SelectedChanged(bool selected)
        {
            // The selected flag drives the stepper's IsHovered, which is how the row is
            // highlighted.
            _comboBox.IsHovered = selected;
        }

        private void CheckboxStatusChanged()
        {
            // Only On and Off change Active; a mixed state leaves it unchanged.
            if (_checkbox.State == NSCellStateValue.Off)
            {
                _viewModel.Active = false;
            }
            else if (_checkbox.State == NSCellStateValue.On)
            {
                _viewModel.Active = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releasing the composite detaches every handler and binding before the base
                // NSView disposes.
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
