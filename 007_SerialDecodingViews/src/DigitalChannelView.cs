/*
 * Builds the fixed-size row for one digital channel group: a transparent button holding a channel
 * icon and a middle-truncated name label, wrapped in a StepperView that fills this view. The
 * constructor builds the layout first, then binds the label text and the row's visibility to the
 * view model, then calls Invalidate on it. Clicking the button runs the view model's options-panel
 * command. Hiding the row both sets Hidden and drops its height constraint to zero. Every created
 * subview, binding and event unsubscription goes into one CompositeDisposable, which Dispose
 * releases.
 */
using System;
using System.Reactive.Disposables;
using System.Windows.Input;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.DigitalChannels;

namespace SerialDecodingViews
{
    public class DigitalChannelView : NSView
    {
        #region Private Attributes 

        readonly DigitalGroupViewModel _viewModel;
        /// <summary>
        /// Used as the view's fixed width and as the base of the label's MaxWidth, not as a height.
        /// </summary>
        readonly int _lineHeight = (int)UpDownGroupMetrics.NormalWidth;
        /// <summary>
        /// Row height while visible; HideConstraint switches between this value and 0.
        /// </summary>
        readonly int _CheckBoxLineHeight = (int)UpDownGroupMetrics.NormalHeight;
        /// <summary>
        /// Height constraint on this view, created in CreateOptionsButton before any visibility
        /// update can reach it.
        /// </summary>
        NSLayoutConstraint HideConstraint;
        readonly CompositeDisposable disposables = new CompositeDisposable();
        EllipsizedLabel modernNSTextField;
        #endregion Private Attributes
        #region Public Constructors 

        /// <summary>
        /// CreateOptionsButton must run before PassiveBinding, because the name binding attaches to
        /// modernNSTextField, which is null until then.
        /// </summary>
        public DigitalChannelView(DigitalGroupViewModel viewModel)
        {
            _viewModel = viewModel;
            CreateOptionsButton();
            PassiveBinding();
            _viewModel.Invalidate();
        }
        #endregion Public Constructors
        
        #region Public Properties 

        public override CoreGraphics.CGSize IntrinsicContentSize => new CoreGraphics.CGSize(_lineHeight, _CheckBoxLineHeight);

        public int ChannelIndex => (int)_viewModel.ChannelIndex;

        #endregion Public Properties
        #region Private Methods 

        private void CreateOptionsButton()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;
            // Starts at the visible height; it is added to this view together with the other outer
            // constraints further down.
            HideConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, _CheckBoxLineHeight);
            CachedIconImage channelIcon = new CachedIconImage(_viewModel.IconResourceId, UpDownGroupMetrics.SmallImageHeightAndWidth, UpDownGroupMetrics.SmallImageHeightAndWidth) { TranslatesAutoresizingMaskIntoConstraints = false };
            disposables.Add(channelIcon);
            // MaxWidth is the row width minus the icon size and one inset: with a width of 200, a
            // 16-point icon and an 8-point inset, it is 176.
            modernNSTextField = new EllipsizedLabel(AppFonts.SystemFontLarge, 14)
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
                TextColor = ThemeColorExtensions.ToNSColor(ThemeArgs.MenuItemTextColor),
                TruncateEnabled = true,
                LineBreakMode = NSLineBreakMode.TruncatingMiddle,
                MaxWidth = (nfloat)(_lineHeight - UpDownGroupMetrics.SmallImageHeightAndWidth) - SpacingMetrics.LeadingInset
            };
            this.disposables.Add(modernNSTextField);
            NSButton optionsButton = new NSButton { TranslatesAutoresizingMaskIntoConstraints = false, Transparent = true };
            optionsButton.AddSubview(modernNSTextField);
            optionsButton.AddSubview(channelIcon);
            optionsButton.Activated += OnOptionsButtonActivated;
            // Keeps the handler removal so that disposing the view detaches the button from this
            // instance.
            disposables.Add(Disposable.Create(() => { optionsButton.Activated -= OnOptionsButtonActivated; }));
            // Pins the icon as a square at the left inset, vertically centred. The label runs from
            // one inset past the icon to one inset before the button's right edge.
            optionsButton.AddConstraints(new[] {
                NSLayoutConstraint.Create(channelIcon,NSLayoutAttribute.Height,NSLayoutRelation.Equal,1,UpDownGroupMetrics.SmallImageHeightAndWidth),
                NSLayoutConstraint.Create(channelIcon,NSLayoutAttribute.CenterY,NSLayoutRelation.Equal,optionsButton,NSLayoutAttribute.CenterY,1,0),
                NSLayoutConstraint.Create(channelIcon,NSLayoutAttribute.Left,NSLayoutRelation.Equal,optionsButton,NSLayoutAttribute.Left,1,SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(channelIcon,NSLayoutAttribute.Width,NSLayoutRelation.Equal,1,UpDownGroupMetrics.SmallImageHeightAndWidth),
                NSLayoutConstraint.Create(modernNSTextField,NSLayoutAttribute.Left,NSLayoutRelation.Equal,channelIcon,NSLayoutAttribute.Right,1,SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(modernNSTextField,NSLayoutAttribute.CenterY,NSLayoutRelation.Equal,optionsButton,NSLayoutAttribute.CenterY,1,0),
                NSLayoutConstraint.Create(modernNSTextField,NSLayoutAttribute.Right,NSLayoutRelation.Equal,optionsButton,NSLayoutAttribute.Right,1,-SpacingMetrics.LeadingInset)
            });
            // The button is handed to a StepperView with scroll-wheel stepping turned off, and
            // that container is the only direct subview of this view.
            StepperView buttonContainer = new StepperView(optionsButton, false, false, false, true) { StepsOnScrollWheel = false, ButtonWidth = 21 };
            disposables.Add(buttonContainer);
            this.AddSubview(buttonContainer);
            // The container fills this view, whose width is fixed to _lineHeight and whose height
            // comes from HideConstraint.
            this.AddConstraints(new[] {
                NSLayoutConstraint.Create(buttonContainer,NSLayoutAttribute.Top,NSLayoutRelation.Equal,this,NSLayoutAttribute.Top,1,0),
                NSLayoutConstraint.Create(buttonContainer,NSLayoutAttribute.Left,NSLayoutRelation.Equal,this,NSLayoutAttribute.Left,1,0),
                NSLayoutConstraint.Create(buttonContainer,NSLayoutAttribute.Right,NSLayoutRelation.Equal,this,NSLayoutAttribute.Right,1,0),
                NSLayoutConstraint.Create(buttonContainer,NSLayoutAttribute.Bottom,NSLayoutRelation.Equal,this,NSLayoutAttribute.Bottom,1,0),
                NSLayoutConstraint.Create(this,NSLayoutAttribute.Width,NSLayoutRelation.Equal,1,_lineHeight),
                HideConstraint
            });
            ViewLayoutHelpers.LayoutSubviewsRecursively(this);
        }
        private void PassiveBinding()
        {
            // Visibility is bound on this view and the name on the label. Each binding's
            // disposable is kept so it ends with the view.
            disposables.Add(this.AttachMethodUp(_viewModel, () => _viewModel.IsVisible, HandleVisibilityUpdate));
            disposables.Add(modernNSTextField.AttachMethodUp(_viewModel, () => _viewModel.VirtualChannelName, HandleVirtualChannelNameUpdate));
        }
        private void HandleVisibilityUpdate(bool isVisible)
        {
            // Hidden alone would still reserve the row's space in the layout, so the height
            // constant is changed as well.
            this.Hidden = isVisible == false;
            if (isVisible)
            {
                HideConstraint.Constant = _CheckBoxLineHeight;
            }
            else
            {
                HideConstraint.Constant = 0;
            }
            UpdateConstraints();
        }

        /// <summary>
        /// Executes the command with a null parameter and does not check CanExecute first.
        /// </summary>
        private void OnOptionsButtonActivated(object sender, EventArgs e)
        {
            ((ICommand)_viewModel.OpenOptionsPanelCommand).Execute(null);
        }

        private void HandleVirtualChannelNameUpdate(string name)
        {
            this.modernNSTextField.StringValue = name;
        }

        /// <summary>
        /// Managed resources are released only on explicit disposal. When disposing is false, only
        /// the base class cleanup runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Private Methods
    }
}
