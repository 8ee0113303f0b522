/*
 * Builds the start-up settings panel: a localized caption, an info button created from a
 * context-help key and an icon name, and a two-way bound grid of choices. The grid takes its items
 * from the view model's setting list and binds the selected item to its current setting. The
 * constructor creates and lays out the controls first and only then localizes the caption, which
 * needs the label field to be assigned. Every control and the localization result go into one
 * composite disposable released on Dispose.
 */
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Settings;

namespace SerialDecodingViews
{
    public class StartUpSettingsView : NSView
    {
        #region Private fields

        /// <summary>
        /// Kept only to feed the grid's binding; it is not disposed by this view.
        /// </summary>
        private readonly SettingsStartUpSettingsViewModel _viewModel;
        /// <summary>
        /// This is a field rather than a local because LocalizeLabel runs after Initialize and must
        /// reach the same label.
        /// </summary>
        private ThemedTextField2 _label;
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        #endregion
         
        #region Constructor
        
        public StartUpSettingsView(SettingsStartUpSettingsViewModel viewModel)
        {
            _viewModel = viewModel;
            
            Initialize();
            // Must follow Initialize; before that call _label is still null.
            LocalizeLabel();
        }
        
        private void Initialize()
        {
            _label = new ThemedTextField2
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

            AddSubview(_label);
            
            var contextHelp = new InfoPopoverButton("ContextHelp.StartUpSettings", "IconsImages.General_InfoButton_alpha_40x40")
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            // Each choice is shown through a text key built from its string form, so a choice
            // whose string is X uses the key LoadAndSave.StartUp.X.
            var dropDown = new CollectionGridView<SettingsStartUpSettingsViewModel>(_viewModel,
                vm => vm.CurrentSetting,
                vm => vm.SettingChoices,
                s => $"LoadAndSave.StartUp.{s}",
                null,
                BindingMode.TwoWay,
                true,
                2,
                null,
                -1,
                -1
            )
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            AddSubview(_label);
            AddSubview(contextHelp);
            AddSubview(dropDown);

            // The view takes ownership of all three controls, so disposing it disposes them as
            // well.
            _disposable.Add(_label);
            _disposable.Add(contextHelp);
            _disposable.Add(dropDown);

            // The label and the info button share one row, and both of their bottoms end 5 points
            // above the grid. The label has no right or width constraint, so its width comes from
            // its content. The info button sits 10 points to its right and may not pass the view's
            // right edge. The grid spans the full width down to the bottom.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_label, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    this,
                    NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(_label, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    this,
                    NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(_label, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    dropDown,
                    NSLayoutAttribute.Top, 1.0f, -5.0f),
                
                NSLayoutConstraint.Create(contextHelp, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(contextHelp, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _label,
                    NSLayoutAttribute.Right, 1.0f, 10.0f),
                NSLayoutConstraint.Create(contextHelp, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this,
                    NSLayoutAttribute.Right, 1.0f, 0.0f),
                NSLayoutConstraint.Create(contextHelp, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, dropDown,
                    NSLayoutAttribute.Top, 1.0f, -5.0f),
                
                NSLayoutConstraint.Create(dropDown, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    this,
                    NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(dropDown, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    this,
                    NSLayoutAttribute.Right, 1.0f, 0.0f),
                NSLayoutConstraint.Create(dropDown, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    this,
                    NSLayoutAttribute.Bottom, 1.0f, 0.0f)
            });
        }

        private void LocalizeLabel()
        {
            // The value returned by Localize is kept in the composite so that it is released
            // together with the view.
            _disposable.Add(_label.Localize("Toolbars.Settings.Preferences.StartUpSettingsLabel"));
        }

        #endregion
        
        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // The composite disposes the label, the info button, the grid and the localization
            // result only on the explicit dispose path. The base view is torn down afterwards in
            // both cases.
            if (disposing)
            {
                _disposable.Dispose();
            }
            
            base.Dispose(disposing);
        }

        #endregion

    }
}
