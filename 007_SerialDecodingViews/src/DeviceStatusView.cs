/*
 * Shows a device's state as a small caption above a square status image, both centered
 * horizontally. SetDeviceState maps a DeviceInstanceState to an image key and a caption key, and
 * binds both through Localize under the "CommonTerms." prefix. The subscriptions it creates live
 * in a SerialDisposable that sits inside a CompositeDisposable, and Dispose ends them.
 * ConstraintActive switches the caption between its normal height and zero height by adding or
 * removing a constraint that is kept aside.
 */
using Velbebex.MVVM.Cocoa;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.Services.Themes;
using AppKit;
using CoreGraphics;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.Versioning;

namespace SerialDecodingViews
{
    public class DeviceStatusView : NSView
    {

        NSImageView statusImage;
        ThemedTextField2 label;
        /// <summary>
        /// True means the zero-height constraint is not installed, so the caption keeps its height
        /// of 19 points.
        /// </summary>
        bool constraintActive = true;
        NSLayoutConstraint lc;

        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// Holds only the latest state's localization bindings; assigning a new value disposes the
        /// previous one.
        /// </summary>
        private readonly SerialDisposable stateLocalization = new SerialDisposable();

        public DeviceStatusView()
        {
            this.statusImage = new NSImageView()
            {
              CanDrawSubviewsIntoLayer = true,
              ImageScaling = NSImageScale.AxesIndependently,
              Animates = true,
              Image = new NSImage(),
              AutoresizingMask = NSViewResizingMask.WidthSizable,
              TranslatesAutoresizingMaskIntoConstraints = false,
            };


            this.label = new ThemedTextField2()
            {
              Enabled = false,
              Editable = false,
              Bezeled = false,
              Bordered = false,
              DrawsBackground = false,
              Alignment = NSTextAlignment.Center,
              TranslatesAutoresizingMaskIntoConstraints = false,
              TextTheme = ThemeArgs.Label,
              Font = AppFonts.SystemFontSmall,
            };


            AddSubview(label);
            AddSubview(statusImage);
            disposables.Add(stateLocalization);

            TranslatesAutoresizingMaskIntoConstraints = false;

            // Zero-height constraint kept aside; ConstraintActive adds it to collapse the caption
            // and removes it to restore the fixed height, which gives way to it.
            this.lc = NSLayoutConstraint.Create(label, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 0);
            var height = NSLayoutConstraint.Create(label, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 19);
            // Set just below Required (1000 − 1 = 999), so the required zero-height constraint
            // wins when it is added and there is no layout conflict.
            height.Priority = (float)NSLayoutPriority.Required - 1;

            AddConstraints(
                      NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 1)
                      , NSLayoutConstraint.Create(label, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterX, 1, 0)
                      , height

                , NSLayoutConstraint.Create(statusImage, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1, -1)
                , NSLayoutConstraint.Create(statusImage, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterX, 1, 0)
                , NSLayoutConstraint.Create(statusImage, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, -1)
                , NSLayoutConstraint.Create(statusImage, NSLayoutAttribute.Width, NSLayoutRelation.Equal, statusImage, NSLayoutAttribute.Height, 1, 0)
            );

            if (!constraintActive)
            {
                AddConstraint(lc);
            }
        }

        /// <summary>
        /// Picks an image key and a caption key for the state. Ready, for example, binds
        /// "CommonTerms.TickImage" and "CommonTerms.DeviceInfoAvailableLabel". Any state not listed
        /// keeps the initial Spinner and opening-caption values.
        /// </summary>
        internal void SetDeviceState(DeviceInstanceState state)
        {
            string t = "DeviceInfoOpeningLabel";
            var imageKey = "Spinner";
            switch (state)
            {
                case DeviceInstanceState.Idle:
                case DeviceInstanceState.Created:
                case DeviceInstanceState.Loading:
                case DeviceInstanceState.Opening:
                    imageKey = "Spinner";
                    t = "DeviceInfoOpeningLabel";
                    break;
                case DeviceInstanceState.Ready:
                    imageKey = "TickImage";
                    t = "DeviceInfoAvailableLabel";
                    break;
                case DeviceInstanceState.LoadFailed:
                    imageKey = "CrossImage";
                    t = "DeviceInfoFailedLabel";
                    break;
                // A failed normalise or ping is shown like a load still in progress, with the
                // spinner and the loading caption. Only LoadFailed shows the cross.
                case DeviceInstanceState.NormalisingFailed:
                case DeviceInstanceState.PingFailed:
                    imageKey = "Spinner";
                    t = "DeviceInfoLoadingLabel";
                    break;
                case DeviceInstanceState.Running:
                case DeviceInstanceState.Capturing:
                    imageKey = "BlueRunImage";
                    t = "DeviceInfoAvailableLabel";
                    break;
                case DeviceInstanceState.Closing:
                case DeviceInstanceState.Closed:
                case DeviceInstanceState.Disconnected:
                    imageKey = "StopImage";
                    t = "DeviceInfoNotAvailableLabel";
                    break;
                case DeviceInstanceState.Unsupported:
                    imageKey = "StopImage";
                    t = "DeviceInfoUnsupportedLabel";
                    break;
                case DeviceInstanceState.PowerSupplyUndetected:
                    imageKey = "PowerSupplyImage";
                    t = "DeviceInfoPowerFailureLabel";
                    break;
                default:
                    break;
            }

            // Localized image data arrives as a byte array and becomes an NSImage; each call
            // replaces the previous state's subscriptions.
            stateLocalization.Disposable = new CompositeDisposable(
                this.statusImage.Localize(() => this.statusImage.Image, img => new NSImage(Foundation.NSData.FromArray(img as byte[])), "CommonTerms." + imageKey),
                this.label.Localize("CommonTerms." + t));
        }

        /// <summary>
        /// Setting true removes the zero-height constraint and setting false installs it. The
        /// Contains checks make repeated sets harmless, so the constraint is never added twice or
        /// removed when it is absent.
        /// </summary>
        public bool ConstraintActive
        {
            get { return constraintActive; }
            set
            {
                if (value)
                {
                    if (Constraints.Contains(lc)) RemoveConstraint(lc);
                }
                else if (!Constraints.Contains(lc))
                {
                    AddConstraint(lc);
                }
                constraintActive = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The state bindings end through disposables, because stateLocalization was added
                // to that set in the constructor.
                label.Dispose();
                // Disposing the set ends the localization subscriptions of the last
                // SetDeviceState call.
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
