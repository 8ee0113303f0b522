/*
 * Builds a single borderless toolbar button that runs the view model's ShowPanel command when
 * clicked. The constructor creates the button, lays it out, attaches the click handler and the
 * label localization, and only then calls Invalidate on the view model, so the handler and binding
 * already exist when that call runs. Dispose releases both the click handler and the localization
 * binding.
 */
using System;
using AppKit;
using CoreGraphics;
using Velbebex.Interfaces;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services;
using Velbebex.ViewModels.MoreTools.Toolbar;
using Velbebex.Common.Types;

namespace SerialDecodingViews
{
    public class MoreToolsToolbarView : NSView
    {
        readonly MoreToolsToolbarViewModel _viewModel;
        private ThemedButton3 _button;
        /// <summary>
        /// Owns the disposable returned by Localize, so Dispose can end that binding.
        /// </summary>
        private readonly System.Reactive.Disposables.CompositeDisposable _disposables = new System.Reactive.Disposables.CompositeDisposable();

        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

        /// <summary>
        /// Created once for the type and shared by every instance as the button's image size.
        /// </summary>
        private static readonly CGSize ButtonContentSize = new CGSize(ConstantTable.GetFloat(60), ConstantTable.GetFloat(60));

        public MoreToolsToolbarView(MoreToolsToolbarViewModel viewModel)
        {
            _viewModel = viewModel;

            // InitButtons must run first, because InitLayout and InitBindings both use _button.
            InitButtons();
            InitLayout();
            InitBindings();
            _viewModel.Invalidate();
        }

        private void InitButtons()
        {
            // Title starts empty; InitBindings attaches the Localize binding for the label key
            // afterwards.
            _button = new ThemedButton3
            {
                Title = "",
                ImagePosition = NSCellImagePosition.ImageAbove,
                BorderWidth = 0,
                IconName = "IconsImages.MoreTools_More_alpha_216x88",
                Font = AppFonts.SystemFontExtraSmall,
                ImageSize = ButtonContentSize
            };
        }

        private void InitBindings()
        {
            _button.Clicked += OnButtonClicked;
            _disposables.Add(_button.Localize("Toolbars.MoreTools.Label"));
        }

        private void OnButtonClicked(object sender, EventArgs e)
        {
            _viewModel.ShowPanel.Execute(null);
        }

        void InitLayout()
        {
            AddSubview(_button);

            // Switches off autoresizing-mask translation for each subview, so only the constraints
            // below place the button and AppKit adds no conflicting ones of its own.
            foreach (var view in Subviews)
                view.TranslatesAutoresizingMaskIntoConstraints = false;

            // Pins the button to all four edges, with a one-point inset on the left only, and
            // fixes this view's own height, so the button fills a view of that fixed height.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_button, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_button, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 1),
                NSLayoutConstraint.Create(_button, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_button, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),

                NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ConstantTable.GetFloat(58)),
            });
        }

        /// <summary>
        /// Reads and writes the button's corner radius directly; no scaling or conversion is
        /// applied to the value.
        /// </summary>
        public nfloat ButtonScale
        {
            get => _button.RoundedCornerRadius;
            set => _button.RoundedCornerRadius = value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the handler so the button no longer holds a reference back to this
                // view.
                _button.Clicked -= OnButtonClicked;
                _disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
