/*
 * Shows one device as a clickable tile: an icon, a status animation, a model name, a serial number
 * and a status line, all laid out with fixed Auto Layout constraints. The constructor needs the
 * view model first, then builds the subviews, then binds them, then calls Invalidate on the view
 * model. Every subview, image and binding subscription goes into one CompositeDisposable, which
 * Dispose releases. Changes to the view model's Enabled flag recolor the tile and are passed on
 * through EnabledChanged, while a mouse-up runs the view model's OpenDevice command.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Dialogs;

namespace SerialDecodingViews
{
    public partial class DeviceItemView : NSView
    {
        /// <summary>
        /// Set only by the constructor, so the tile stays tied to one view model for its whole
        /// life.
        /// </summary>
        public DeviceItemViewModel ViewModel
        {
            get { return viewModel; }
            private set { viewModel = value; }
        }

        /// <summary>
        /// Public delegate field, called from OnSelected with the new Enabled value after the
        /// background has been recolored. If nothing is assigned, the call is skipped.
        /// </summary>
        public Action<bool> EnabledChanged;
        /// <summary>
        /// Read from the view model on each access rather than cached, so it matches the latest
        /// Enabled value.
        /// </summary>
        public bool IsDeviceEnabled { get { return ViewModel.Enabled; } }
        
        public DeviceItemView(DeviceItemViewModel viewModel)
        {
            // Must come before SetUpView, which reads IsBetaSupportedDevice, and before BindUI,
            // which reads the device fields.
            ViewModel = viewModel;

            SetUpView();
            BindUI();
            // Called only after BindUI has attached its handlers to the view model.
            ViewModel.Invalidate();
        }

        /// <summary>
        /// Owns the subviews, the images and the subscriptions returned by AttachMethodUp and
        /// Localize, so one Dispose call releases them all.
        /// </summary>
        readonly CompositeDisposable disposables = new CompositeDisposable();

        ThemedTextField2 modelNameTextField;
        ThemedTextField2 infoTextField;
        ThemedTextField2 serialTextField;
        NSImageView imageView;
        StreamImageView statusView;
        NSImageView betaTextFieldView;
        DeviceItemViewModel viewModel;

        #region Setup UI

        void SetUpView()
        {
            // OnSelected sets Layer.BackgroundColor and returns early unless WantsLayer is true,
            // so this line is what lets selection coloring work.
            WantsLayer = true;

            modelNameTextField = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                UsesSingleLineMode = false,
                TranslatesAutoresizingMaskIntoConstraints = false,
                TextTheme = ThemeArgs.Font10_Menu_Device_Item,
            };

            disposables.Add(modelNameTextField);

            serialTextField = new ThemedTextField2
            {
                Enabled = false,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                TextTheme = ThemeArgs.Font10_Menu_Device_Item,
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            disposables.Add(serialTextField);

            infoTextField = new ThemedTextField2
            {
                Enabled = false,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                TextTheme = ThemeArgs.Font10_Menu_Device_Item,
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            disposables.Add(infoTextField);

            this.AddSubview(modelNameTextField);
            this.AddSubview(serialTextField);
            this.AddSubview(infoTextField);

            statusView = new StreamImageView
            {
                CanDrawSubviewsIntoLayer = true,
                ImageScaling = NSImageScale.ProportionallyUpOrDown,
                Animates = true,
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            disposables.Add(statusView);
            this.AddSubview(statusView);

            imageView = new NSImageView
            {
                ImageScaling = NSImageScale.ProportionallyUpOrDown,
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            disposables.Add(imageView);

            betaTextFieldView = new NSImageView
            {
                Hidden = !ViewModel.IsBetaSupportedDevice,
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            disposables.Add(betaTextFieldView.Localize("IconsImages.BetaIcon_216x136"));
            // Runs after Localize, so the 52×63 size applies to the image the view holds at that
            // point.
            betaTextFieldView.Image.Size = new CGSize(52, 63);
            disposables.Add(betaTextFieldView);

            this.AddSubview(imageView);
            this.AddSubview(betaTextFieldView);

            // Lets the container place this tile with constraints instead of an autoresizing mask.
            TranslatesAutoresizingMaskIntoConstraints = false;

            // Both icons have a fixed height of 43 and are centered vertically. The model name and
            // the serial field share a bottom offset of 75, so they sit on one row, one on each
            // side of the horizontal center.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(statusView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 43),
                NSLayoutConstraint.Create(statusView, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterY, 1, 0),
                NSLayoutConstraint.Create(statusView, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 38),
                NSLayoutConstraint.Create(betaTextFieldView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, imageView, NSLayoutAttribute.Top, 1, 2),
                NSLayoutConstraint.Create(betaTextFieldView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, imageView, NSLayoutAttribute.Left, 1, 2),
                NSLayoutConstraint.Create(betaTextFieldView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, imageView, NSLayoutAttribute.Right, 1, 76),
                NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 43),
                NSLayoutConstraint.Create(imageView, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterY, 1, 0),
                NSLayoutConstraint.Create(imageView, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 172),
                NSLayoutConstraint.Create(infoTextField, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(infoTextField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 10),
                NSLayoutConstraint.Create(modelNameTextField, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterX, 1, 99),
                NSLayoutConstraint.Create(modelNameTextField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 73),
                NSLayoutConstraint.Create(modelNameTextField, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 75),
                NSLayoutConstraint.Create(serialTextField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterX, 1, 5),
                NSLayoutConstraint.Create(serialTextField, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 173),
                NSLayoutConstraint.Create(serialTextField, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 75),
            });
        }

        void BindUI()
        {
            disposables.Add(imageView.Localize(ViewModel.ImageResourceId));

            // Sets the size after Localize, so it applies to the image loaded for ImageResourceId.
            imageView.Image.Size = new CGSize(52, 52);
            // The image is added separately from imageView, so it is disposed along with the view.
            disposables.Add(imageView.Image);

            // The long name and the serial are shown only when both are non-null and the state is
            // not UNKNOWN_DEVICE. Otherwise the text falls back to ModelNumber.
            if (ViewModel.Variant != null && ViewModel.SerialNumber != null && ViewModel.DeviceState != VelbebexTechMacDriver.DeviceState.UNKNOWN_DEVICE)
            {
                // Example: "PS3000_MSO" becomes "GarraRio 3000- MSO". Order matters: "_" is
                // turned into "-" before the spacing replacements run.
                modelNameTextField.StringValue = ViewModel.Variant?.Replace("_", "-")
                    .Replace("PS", "GarraRio ")
                    .Replace("Log", "Log ")
                    .Replace("MSO", " MSO");
                serialTextField.StringValue = ViewModel.SerialNumber;
            }
            else
            {
                // The fallback uses only the "PS" substitution, so underscores stay and
                // "Log"/"MSO" are not spaced. The serial is blanked so the field does not keep
                // stale text.
                modelNameTextField.StringValue = ViewModel.ModelNumber.Replace("PS", "GarraRio ");
                serialTextField.StringValue = "";
            }

            // Links OnSelected to the view model's Enabled property, so the selection color
            // follows that flag.
            disposables.Add(ViewModel.AttachMethodUp(() => ViewModel.Enabled, OnSelected));
            // The status image and the info text both depend on DeviceState alone, as the
            // expression arrays list. They are recomputed through GetStatusImageKey and
            // GetStatusText.
            disposables.Add(statusView.Localize(() => statusView.ImageData, ViewModel, new Expression<Func<object>>[] { () => ViewModel.DeviceState }, GetStatusImageKey));
            disposables.Add(infoTextField.Localize(() => infoTextField.StringValue, ViewModel, new Expression<Func<object>>[] { () => ViewModel.DeviceState }, GetStatusText));
        }
  
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Managed resources are released only on an explicit Dispose, not on the finalizer
                // path. After that, base.Dispose runs in both cases.
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        public void Open()
        {
            // The command is run with a null parameter, so it works only from the view model's own
            // state.
            ViewModel.OpenDevice.Execute(null);
        }

        /// <summary>
        /// Clicking the device opens it.
        /// </summary>
        public override void MouseUp(NSEvent theEvent)
        {
            // The event argument is ignored, so every mouse-up in the tile opens the device,
            // whatever its position or click count.
            Open();
        }

        /// <summary>
        /// Passes through to the view model unchanged and can be null, the case BindUI checks for.
        /// </summary>
        public string SerialNumber => ViewModel.SerialNumber;

        #region Row Selection


        void OnSelected(bool isSelected)
        {
            // Returns before touching Layer and before raising EnabledChanged, so no listener is
            // told of a change while layer backing is off.
            if (!WantsLayer)
                return;
            if (isSelected)
            {
                // Uses a translucent gray when selected and plain light gray otherwise.
                Layer.BackgroundColor = NSColor.FromRgba(147, 147, 147, 94).CGColor;
            }
            else
            {
                Layer.BackgroundColor = NSColor.LightGray.CGColor;
            }

            // Raised after the background changes, with the same value the view model reported.
            EnabledChanged?.Invoke(isSelected);

        }

        #endregion
    }
}
