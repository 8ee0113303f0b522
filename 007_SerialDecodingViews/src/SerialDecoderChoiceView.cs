/*
 * Shows one decoder option as a square themed button whose icon, colours and text follow a
 * SerialDecoderChoiceViewModel. The constructor builds the look first, then wires bindings. A
 * click runs the view model's SelectCommand, and changes to IsSelected or Name come back through
 * AttachMethodUp subscriptions into SetTheme and UpdateImage. Dispose releases every subscription
 * together with the click handler.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.Helpers.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.SerialDecoding.Wizard.Decoders;

namespace SerialDecodingViews
{
    public class SerialDecoderChoiceView : ThemedButton3
    {
        private readonly SerialDecoderChoiceViewModel _viewModel;
        /// <summary>
        /// Collects the subscriptions and the localization binding made in BindSelf, so Dispose can
        /// release them all in one call.
        /// </summary>
        private readonly CompositeDisposable _disposables = new();

        public SerialDecoderChoiceView(SerialDecoderChoiceViewModel viewModel)
        {
            _viewModel = viewModel;
            // CreateSelf applies the starting theme from IsSelected, so the button shows the right
            // state before any change notification arrives.
            CreateSelf();
            BindSelf();
        }

        private void CreateSelf()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;

            ImagePosition = NSCellImagePosition.ImageBelow;

            ImageSize = new CGSize { Width = 50, Height = 50 };

            BorderWidth = 0;

            Font = AppFonts.SystemFontExtraSmall;

            // A fixed 67 by 67 size leaves a margin around the 50 by 50 image, which is placed
            // below the title.
            AddConstraints(new []
            {
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 67),
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 67),
            });
            
            SetTheme(_viewModel.IsSelected);
        }

        private void BindSelf()
        {
            Clicked += OnActivated;

            IconName = SerialDecodingLocalisations.GetImageResourceID(_viewModel.Name);

            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsSelected, SetTheme));
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.Name, UpdateImage));

            // The doubled braces in the interpolated string produce a literal "{}" before the
            // decoder name. The name is read once here, so this key does not follow later Name
            // changes.
            _disposables.Add(this.Localize($"{{}}{_viewModel.Name}"));
        }

        private void OnActivated(object sender, EventArgs e)
        {
            _viewModel.SelectCommand.Execute(null);
        }

        private void UpdateImage(string decoderName)
        {
            IconName = SerialDecodingLocalisations.GetImageResourceID(_viewModel.Name);
        }

        private void SetTheme(bool isSelected)
        {
            // Selection switches three things together: the icon highlight, the background theme
            // and the title theme.
            IconHighlighted = isSelected;

            BackgroundTheme = isSelected ? ThemeArgs.Lite_Regular_Button_Highlight : ThemeArgs.Lite_Regular_Button_Default;
            
            TextTheme = isSelected ? ThemeArgs.Lite_Regular_Title_Selected : ThemeArgs.Lite_Regular_Title_UnSelected;
        }

        protected override void Dispose(bool disposing)
        {
            // Handlers and subscriptions are released only on explicit disposal; when disposing is
            // false, only the base class runs.
            if (disposing)
            {
                Clicked -= OnActivated;
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
