/*
 * Builds a collapsible panel with a localized title label above a stepper row. The row's middle is
 * a button holding a range entry for the view model's PulseTime, and its left and right buttons
 * run the model's previous and next pulse-time commands. The constructor creates the views, then
 * attaches the bindings, then calls Invalidate on the model. Subscriptions and the entry are
 * collected in one CompositeDisposable released on Dispose. Enabled and availability changes from
 * the model are forwarded to the main thread through a shared synchronizer.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Triggers.Properties;

namespace SerialDecodingViews
{
    public partial class PulseTimeTriggerView : CollapsibleView
    {
        TriggerPulseTime2ViewModel m_vm;
        NSButton checkbox;
        ThemedTextField2 label;
        StepperView scrollButtons;

        public PulseTimeTriggerView(TriggerPulseTime2ViewModel vm)
        {
            m_vm = vm;
            // Views must exist before init_bindings, which reads label, entry, checkbox and
            // scrollButtons.
            init_views();
            init_bindings();
            m_vm.Invalidate();
        }
        /// <summary>
        /// Owns the entry and every binding subscription made below; it is disposed once, from
        /// Dispose(true).
        /// </summary>
        readonly CompositeDisposable disposables = new CompositeDisposable();

        RangeInputView<TriggerPulseTime2ViewModel> entry;
        void init_views()
        {
            checkbox = new NSButton() { TranslatesAutoresizingMaskIntoConstraints = false, Transparent = true };
            AddSubview(checkbox);

            label = new ThemedTextField2() { TranslatesAutoresizingMaskIntoConstraints = false, Enabled = true, Editable = false, Bezeled = false, Bordered = false, DrawsBackground = false, Alignment = NSTextAlignment.Center, Font = AppFonts.SystemFontMedium };

            entry = new RangeInputView<TriggerPulseTime2ViewModel>(
              m_vm,
              _vm => _vm.PulseTime,
              _vm => _vm.Range,
              3, null
            ) { TranslatesAutoresizingMaskIntoConstraints = false, IsBordered = false, TextAlignment = NSTextAlignment.Center, IsPopupEnabled = false, IsEnabled = true, IsBezeled = false, HasBackground = false, TextFont = AppFonts.SystemFontMedium };
            disposables.Add(entry);
            // The entry sits inside the button; its constraints center it, keep a 2-point inset on
            // each side and never let it exceed the button's top or bottom.
            checkbox.AddSubview(entry);
            checkbox.AddConstraints(new[] {
                NSLayoutConstraint.Create(entry, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, checkbox, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(entry, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, checkbox, NSLayoutAttribute.Left, 1, 2),
                NSLayoutConstraint.Create(entry, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, checkbox, NSLayoutAttribute.Right, 1, -2),
                NSLayoutConstraint.Create(entry, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, checkbox, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(entry, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, checkbox, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(entry, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, checkbox, NSLayoutAttribute.CenterY, 1, 0)
            });

            scrollButtons = new ScrollButtons(checkbox, true) { TranslatesAutoresizingMaskIntoConstraints = false, ButtonWidth = 20 };
            scrollButtons.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            scrollButtons.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;

            AddSubview(label);
            AddSubview(scrollButtons);

            // Collapsed state pins this view's bottom to its own top, giving it zero height.
            CollapsedConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0);
            // Expanded state pins the stepper's bottom to this view's bottom, so the height
            // becomes label height plus 5 plus 22.
            ExpandedConstraint = NSLayoutConstraint.Create(scrollButtons, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0);
            // ExpandedConstraint is added up front to match IsCollapsed starting false, so the
            // setter later finds it in Constraints and can remove it.
            AddConstraints(new[] {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(scrollButtons, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(scrollButtons, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(scrollButtons, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(scrollButtons, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),
                ExpandedConstraint
            });
        }

        void init_bindings()
        {
            disposables.Add(
                label.Localize(
                    "Triggers.Time2"
                )
            );

            // The entry text is PulseTime passed through FormatEngineeringNumber; the expression
            // array names PulseTime as the value the text is built from.
            disposables.Add(
                entry.Localize(
                    () => entry.Text,
                    m_vm,
                    new Expression<Func<object>>[] { () => m_vm.PulseTime },
                    ValueConverters.FormatEngineeringNumber
                )
            );

            // A plain event subscription is not in the disposable set, so Dispose detaches it
            // explicitly.
            checkbox.Activated += click;

            disposables.Add(
                CommandBindingExtensions.BindCommand<ThemeSettingsItem>(
                    scrollButtons.RightButton,
                    m_vm.NextPulseTime
                )
            );
            disposables.Add(
                CommandBindingExtensions.BindCommand<ThemeSettingsItem>(
                    scrollButtons.LeftButton,
                    m_vm.PreviousPulseTime
                )
            );

            // The stepper's enabled state follows the model's IsEnabled.
            disposables.Add(scrollButtons.AttachPropertyUp(
              () => scrollButtons.IsEnabled,
              m_vm,
              () => m_vm.IsEnabled
            ));

            // The bool passed to these callbacks is ignored; each one only schedules its
            // main-thread method.
            disposables.Add(
                m_vm.AttachMethodUp(
                  () => m_vm.IsEnabled,
                  IsEnabledDidChange
                )
            );

            disposables.Add(
                m_vm.AttachMethodUp(
                  () => m_vm.IsAvailable,
                  AvailableDidChange
                )
            );
        }

        /// <summary>
        /// The entry is refreshed on a button click only while the model reports IsAvailable.
        /// </summary>
        void click(object sender, EventArgs e)
        {
            if (m_vm.IsAvailable)
                entry.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            // Detaching and disposing happen only on the managed disposal path, before the base
            // view is released.
            if (disposing)
            {
                checkbox.Activated -= click;
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Resolved once for the type and shared by every instance.
        /// </summary>
        static readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
        /// <summary>
        /// Model callbacks can come from any thread, so view updates are marshaled onto the main
        /// thread.
        /// </summary>
        void IsEnabledDidChange(bool _) => synchronizer.InvokeOnMainThread(hideEntry);
        void AvailableDidChange(bool _) => synchronizer.InvokeOnMainThread(hideName);
    }
}
