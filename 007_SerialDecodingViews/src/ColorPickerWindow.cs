/*
 * Shows a document-modal color dialog with two grids of color buttons mirrored from the view
 * model, a channel-colors label, a Custom button that opens the system color panel, and OK and
 * Cancel buttons bound to view model commands. The constructor builds the views, localizes them,
 * wires handlers and then adds constraints, in that order, because later steps use the controls
 * and the disposables collection that earlier steps create. A color picked in the panel is written
 * to vm.Color, and changes to vm.Color or vm.CustomIsSelected come back through Set to restyle the
 * Custom button. Subscriptions and controls gathered in disposables are released in Dispose, along
 * with the color panel.
 */
using System;
using Foundation;
using AppKit;
using System.Reactive.Disposables;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Dialogs.ColorPicker;
using System.Reactive.Linq;
using CoreGraphics;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using System.Collections.Immutable;
using Velbebex.Common;
using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Drawing;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
    /// <summary>
    /// The window keeps the view model it is given and owns every subscription it creates; all of
    /// them end when the window is disposed.
    /// </summary>
    public class ColorPickerWindow : NSWindow
    {
        private readonly ColorViewModel vm;

        private DataTableView<ColorButtonViewModel> colorButtonsView;

        private ThemedTextField2 channelColorLabel;

        private DataTableView<ColorButtonViewModel> channelColorButtonsView;

        private ThemedButton3 colorButtonOk;

        private ThemedButton3 colorButtonCancel;

        private ThemedButton3 colorButtonCustom;

        private NSColorWell colorPickerWell;

        /// <summary>
        /// Static, so it is resolved once when the type is first used and shared by every
        /// ColorPickerWindow.
        /// </summary>
        private static readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");

        private readonly IViewLocator viewLocator;

        /// <summary>
        /// Collects the title binding, the controls made by ControlFactory, the Custom button, the
        /// localizations and the command bindings so that one Dispose call releases them all.
        /// </summary>
        private readonly CompositeDisposable disposables;

        private static readonly Localizer localiser = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");

        /// <summary>
        /// Document-modal, with a title bar and close button but no resize or minimize.
        /// </summary>
        private const NSWindowStyle WINDOW_STYLE = NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.DocModal;
        
        private void AddViews()
        {
            // The title binding is stored with the other disposables so it is released together
            // with them.
            disposables.Add(this.Localize(() => Title, "CommonTerms.Colour"));
            var spacingSize = new CGSize(ConstantTable.c(17), ConstantTable.c(17));

            // Both locals start as default and are assigned before use below; each wraps one view
            // model collection for its grid.
            ISynchronizedCollection<ColorButtonViewModel> stackedColorButtons = default, channelColorButtons = default;

            TitlebarAppearsTransparent = true;

            ContentView = new ThemedView() { BackgroundTheme = ThemeArgs.Dialog };

            // The view model's collection is wrapped with the main scheduler before it is handed
            // to the table view, which is an AppKit view.
            stackedColorButtons = vm.ColorButtons.CreateSynchronizedCollection(synchronizer.MainScheduler, "");

            // The main palette uses 10 columns and the channel palette below uses 8; both share
            // the same cell size and spacing.
            colorButtonsView = new DataTableView<ColorButtonViewModel>(stackedColorButtons, null, false)
            {
                RowHeight = (nfloat)ConstantTable.c(76),
                ColumnWidth = (nfloat)ConstantTable.c(76),
                TranslatesAutoresizingMaskIntoConstraints = false,
                TargetColumnCount = 10,
                IntercellSpacing = spacingSize,
            };

            ContentView.AddSubview(this.colorButtonsView);

            // The label's text is set later, in SetLocalisation.
            channelColorLabel = ControlFactory.MakeLabel(disposables, ContentView, false);

            channelColorButtons = vm.ChannelColorButtons.CreateSynchronizedCollection(synchronizer.MainScheduler, "");

            channelColorButtonsView = new DataTableView<ColorButtonViewModel>(channelColorButtons, null, false)
            {
                RowHeight = (nfloat)ConstantTable.c(76),
                ColumnWidth = (nfloat)ConstantTable.c(76),
                TranslatesAutoresizingMaskIntoConstraints = false,
                TargetColumnCount = 8,
                IntercellSpacing = spacingSize,
            };

            ContentView.AddSubview(this.channelColorButtonsView);

            colorButtonOk = ControlFactory.MakeButton(disposables, ContentView, 22, false);

            // Unlike OK and Cancel, the Custom button is built directly, so it is added to
            // disposables and the content view by hand.
            colorButtonCustom = new ThemedButton3() { Spacing = 3 };
            disposables.Add(colorButtonCustom);
            ContentView.AddSubview(this.colorButtonCustom);
            
            colorButtonCancel = ControlFactory.MakeButton(disposables, ContentView, 22, false);

            // Turns off autoresizing masks on every subview, including those ControlFactory
            // created, so that only the constraints from AddConstraints position them;
            // mask-generated constraints would otherwise conflict with them.
            foreach (var view in ContentView.Subviews)
            {
                view.TranslatesAutoresizingMaskIntoConstraints = false;
            }
        }

        private void AddConstraints()
        {
            var contentView = ContentView;

            // Stacks the main grid, the label and the channel grid down the left edge, places
            // Custom beside the channel grid with matching tops, and pins OK below the channel
            // grid to the bottom-right, with Cancel to its left sharing its top.
            contentView.AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(colorButtonsView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Top, 1, 10),
                NSLayoutConstraint.Create(colorButtonsView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Left, 1, 9),
                NSLayoutConstraint.Create(colorButtonsView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Right, 1, ConstantTable.a(81)),
                NSLayoutConstraint.Create(colorButtonsView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(177)),

                NSLayoutConstraint.Create(channelColorLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, colorButtonsView, NSLayoutAttribute.Bottom, 1, 15),
                NSLayoutConstraint.Create(channelColorLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Left, 1, 9),

                NSLayoutConstraint.Create(channelColorButtonsView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, channelColorLabel, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(channelColorButtonsView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Left, 1, 9),
                NSLayoutConstraint.Create(channelColorButtonsView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(178)),

                NSLayoutConstraint.Create(colorButtonCustom, NSLayoutAttribute.Top, NSLayoutRelation.Equal, channelColorButtonsView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(colorButtonCustom, NSLayoutAttribute.Left, NSLayoutRelation.Equal, channelColorButtonsView, NSLayoutAttribute.Right, 1, 10),
                NSLayoutConstraint.Create(colorButtonCustom, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(179)),
                NSLayoutConstraint.Create(colorButtonCustom, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ConstantTable.a(97)),

                NSLayoutConstraint.Create(colorButtonOk, NSLayoutAttribute.Top, NSLayoutRelation.Equal, channelColorButtonsView, NSLayoutAttribute.Bottom, 1, 10),
                NSLayoutConstraint.Create(colorButtonOk, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Bottom, 1, ConstantTable.a(75)),
                NSLayoutConstraint.Create(colorButtonOk, NSLayoutAttribute.Right, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Right, 1, ConstantTable.a(81)),
                NSLayoutConstraint.Create(colorButtonOk, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(105)),
                NSLayoutConstraint.Create(colorButtonOk, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),

                NSLayoutConstraint.Create(colorButtonCancel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, contentView, NSLayoutAttribute.Bottom, 1, ConstantTable.a(75)),
                NSLayoutConstraint.Create(colorButtonCancel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, colorButtonOk, NSLayoutAttribute.Left, 1, ConstantTable.a(180)),
                NSLayoutConstraint.Create(colorButtonCancel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(105)),
                NSLayoutConstraint.Create(colorButtonCancel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, colorButtonOk, NSLayoutAttribute.Top, 1, 0),
            });
        }

        private void SetLocalisation()
        {
            ControlFactory.LocalizeButton(colorButtonOk, "CommonTerms.OK", disposables);
            ControlFactory.LocalizeButton(colorButtonCancel, "CommonTerms.Cancel", disposables);
            ControlFactory.LocalizeTextField(channelColorLabel, "CommonTerms.ChannelColors", disposables);
            ControlFactory.LocalizeButton(colorButtonCustom, "CommonTerms.Custom", disposables);
        }

        /// <summary>
        /// The Clicked handler is attached directly rather than through disposables, so Dispose
        /// detaches it on its own.
        /// </summary>
        private void AttachHandlers()
        {
            disposables.Add(CommandBindingExtensions.BindCommand(colorButtonOk, vm.SelectCommand));
            disposables.Add(CommandBindingExtensions.BindCommand(colorButtonCancel, vm.CloseCommand));
            // Either of these two view model changes reaches the same Set(bool, Color), so the
            // Custom button always shows the latest pair of values.
            disposables.Add(vm.AttachMethodUp(() => vm.CustomIsSelected, CustomIsSelected));
            disposables.Add(vm.AttachMethodUp(() => vm.Color, Set));
            colorButtonCustom.Clicked += SetColorThroughWell;
        }

        /// <summary>
        /// disposables must exist before AddViews adds to it, and AddConstraints must run last
        /// because it refers to every control created in AddViews.
        /// </summary>
        public ColorPickerWindow(ColorViewModel vm)
            : base(CGRect.Empty, WINDOW_STYLE, NSBackingStore.Buffered, false)
        {
            this.vm = vm;

            disposables = new CompositeDisposable();
            AddViews();
            SetLocalisation();
            AttachHandlers();
            AddConstraints();
        }


        /// <summary>
        /// Pairs the new selection state with the current view model color.
        /// </summary>
        private void CustomIsSelected(bool isChecked) => Set(isChecked, vm.Color);

        /// <summary>
        /// Pairs the new color with the current selection state.
        /// </summary>
        private void Set(Color color) => Set(vm.CustomIsSelected, color);

        /// <summary>
        /// When selected, the Custom button is filled with the chosen color and its overlay gets a
        /// contrasting black or white; when not selected, both colors fall back to the theme's
        /// button colors.
        /// </summary>
        private void Set(bool isChecked, Color color)
        {
            colorButtonCustom.Bordered = isChecked;
            // Only the color assignments are marshaled to the main thread; Bordered above is set
            // on whichever thread called Set.
            synchronizer.InvokeOnMainThread(() =>
            {
                colorButtonCustom.FocusColor = isChecked ? ThemeColorExtensions.ToCGColorFromColor(color) : ThemeColorExtensions.ToCGColor(ThemeArgs.ButtonBackground);
                colorButtonCustom.OverlayColor = isChecked ? GetContrastingForeground(color) : ThemeColorExtensions.ToCGColor(ThemeArgs.ButtonForeground);
            });
        }

        private CGColor GetContrastingForeground(Color color)
        {
            // Computes a weighted sum of the red, green and blue channels and compares it with a
            // threshold: black text above the threshold, white at or below it.
            var vals = color.R * ConstantTable.d(23) + color.G * ConstantTable.d(24) + color.B * ConstantTable.d(25);
            return vals > ConstantTable.d(26) ? ThemeColorExtensions.ToCGColorFromNSColor(NSColor.Black) : ThemeColorExtensions.ToCGColorFromNSColor(NSColor.White);
        }

        private void SetColorThroughWell(object sender, EventArgs e)
        {
            // The color well is created on the first Custom click and reused after that.
            colorPickerWell ??= new NSColorWell();
            // Removing the handler before adding it keeps exactly one PropogateColor subscription,
            // however many times Custom is clicked.
            colorPickerWell.Activated -= PropogateColor;
            colorPickerWell.Activated += PropogateColor;
            // Activating the well exclusively connects it to the shared color panel, so colors
            // chosen there reach this well.
            colorPickerWell.Activate(true);
        }

        /// <summary>
        /// Writes the well's color back to the view model as a library Color; the subscription on
        /// vm.Color then restyles the Custom button through Set.
        /// </summary>
        private void PropogateColor(object sender, EventArgs e) => vm.Color = ThemeColorExtensions.ToVelbebexColor(colorPickerWell.Color);
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detached by hand because it was never added to disposables.
                colorButtonCustom.Clicked -= SetColorThroughWell;
                // The well exists only if Custom was clicked, so the shared panel is closed and
                // the well is disconnected only in that case.
                if (colorPickerWell != null)
                {
                    NSColorPanel.SharedColorPanel.Close();
                    colorPickerWell.Deactivate();
                    colorPickerWell.Activated -= PropogateColor;
                }

                // Releases the command bindings, localizations, view model subscriptions and the
                // controls collected during construction.
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
