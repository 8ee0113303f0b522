using AppKit;
using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Engineering;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;

namespace SerialDecodingViews
{
    /// <summary>
    /// A custom text field which enables an Engineering Number from a <see cref="ViewModelBase"/> to be updated
    /// using a standard number format for the associated numeric unit (see <see cref="EngineeringNumberExtension.ToResourceString"/>).
    /// The updated value is applied on return/enter, or once the user has paused typing.
    /// Escape restores the text of the bound value.
    /// </summary>
    public class EngineeringValueField : ThemedTextField2
    {
        #region Construction/Destruction

        /// <summary>
        /// Constructs an instance of <see cref="EngineeringValueField"/>.
        /// </summary>
        /// <param name="vm">The view model being bound to.</param>
        /// <param name="property">The property being observed in the view model.</param>
        /// <param name="significantDigits">The number of digits which should be displayed in text for the bound engineering number. The
        /// remaining digits will be truncated for display, but the full engineering number value will be be applied to the bound view model value.</param>
        public EngineeringValueField(ViewModelBase vm, Expression<Func<EngineeringNumber>> property, int significantDigits = 3)
        {
            // Save state
            viewModel = vm;
            Expression body = property.Body;
            // A property of a value type or a converted property arrives wrapped in a Convert
            // node, so the member is also looked for under a UnaryExpression operand.
            MemberExpression memberExpression = body as MemberExpression ?? (body as UnaryExpression)?.Operand as MemberExpression;
            // Null when the expression is not a property access; every later GetValue, SetValue
            // and Name use then throws.
            propertyGetter = memberExpression?.Member as PropertyInfo;
            digits = significantDigits;
            
            // Bind to engineering number value updates
            compositeDisposable = new CompositeDisposable(
                viewModel.WhenPropertyChanged.Where(x => IsPropertyMonitored(x))
                .Merge(LocalizerProvider.CultureChanged.Select(culture => culture.Name))
                .Subscribe(OnPropertyChanged),
                statusCheckTimer.Subscribe(OnStatusCheck)
            );
        }
        
        /// <summary>
        /// Cleans up resources when <see cref="EngineeringValueField"/> instance is disposed.
        /// </summary>
        /// <param name="disposing">True if this was called from <see cref="IDisposable.Dispose"/>, false otherwise.</param>
        protected override void Dispose(bool disposing)
        {
            // Stops both the property/culture subscription and the timer, so no callback touches
            // the field after disposal.
            if (disposing) { compositeDisposable.Dispose(); }
            base.Dispose(disposing);
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the entered text has been discarded with escape.
        /// </summary>
        public event Action FocusReceived;

        #endregion

        #region Public Methods

        /// <summary>
        /// Handles updating the Engineering Number value in the view model based on the text entered in the text view.
        /// </summary>
        /// <param name="theEvent">The key event arguments.</param>
        public override void KeyUp(NSEvent theEvent)
        {
            if ((NSKey)theEvent.KeyCode == NSKey.Return || (NSKey)theEvent.KeyCode == NSKey.KeypadEnter)
            {
                // Return or keypad enter commits the entered value straight away
                requireCommand = false;
                TryCommitInput();
                return;
            }

            // Escape leaves the bound value untouched and only rewrites the text; any pending
            // pause commit is cancelled first.
            if ((NSKey)theEvent.KeyCode == NSKey.Escape)
            {
                // Escape discards the entered text and shows the bound value again
                requireCommand = false;
                RefreshDisplay();
                FocusReceived?.Invoke();
                return;
            }

            // Any other key leaves the value pending until the user has paused typing
            requireCommand = true;
            
            // And indicate the latest time of input to avoid user slowly putting in a long value and application state randomly
            // taking snapshots in between.
            lastInputTime = DateTime.Now.AddSeconds(1.5);
        }

        #endregion

        #region Implementation

        private void TryCommitInput()
        {
            // Read outside the main-thread callback, so the value used is the one current when the
            // commit was requested, not when the callback runs.
            var viewModelValue = propertyGetter.GetValue(viewModel) as EngineeringNumber;
            Dispatcher.InvokeOnMainThread(() =>
            {
                // If no number is bound, do nothing 
                if (viewModelValue == null)
                {
                    StringValue = LocalizerProvider.GetString("CommonTerms.--.--");
                    return;
                }

                // Attempt to parse the new value in the full unit format ( this is what the internal variable wants
                // which will then be assigned back to the view model - this will be reformatted by this control
                // appropriately anyway so no need to trim the number afterwards.
                var newValue = viewModelValue.Unit;
                var valueString = StringValue;
                if (EngineeringParser.TryParseString(valueString, newValue, out EngineeringNumber result))
                {
                    // Setting the property raises its change notification, which reformats the
                    // text to the configured significant digits through RefreshDisplay.
                    propertyGetter.SetValue(viewModel, result);
                }
                else
                {
                    // Otherwise, make sure we reset the value back from the old one.
                    var resource = viewModelValue.ToResourceString(digits, false);
                    // An unparsable entry is replaced by the current bound value, so bad text
                    // never stays in the field.
                    StringValue = LocalizerProvider.GetString(resource);
                }
            });
        }

        private void RefreshDisplay()
        {
            var viewModelValue = propertyGetter.GetValue(viewModel) as EngineeringNumber;
            Dispatcher.InvokeOnMainThread(() =>
            {
                if (viewModelValue != null)
                {
                    StringValue = LocalizerProvider.GetString(viewModelValue.ToResourceString(digits, false));
                    return;
                }
                StringValue = LocalizerProvider.GetString("CommonTerms.--.--");
            });
        }

        private bool IsPropertyMonitored(string changedProperty)
        {
            // Culture changes are merged into the same stream as the culture name, which normally
            // fails this name check, so they reach OnPropertyChanged without passing through this
            // filter.
            return changedProperty.Equals(propertyGetter.Name);
        }

        private void OnPropertyChanged(string value)
        {
            // The argument is ignored; a property change and a culture change both just re-render
            // the bound value in the current language.
            RefreshDisplay();
        }

        private void OnStatusCheck(long time)
        {
            // Runs every 250 ms on the main scheduler; commits only once a key other than Return,
            // Enter or Escape has set requireCommand and the 1.5 s pause has passed, so a pending
            // value waits between 1.5 and about 1.75 s.
            if (requireCommand == false || lastInputTime > DateTime.Now) { return; }
            // Cleared before committing so the next timer tick does not commit the same text a
            // second time.
            requireCommand = false;
            TryCommitInput();
        }
        #endregion

        #region Member Data
        
        private static readonly ISynchronizer Dispatcher = VelbebexIoC.Default.Resolve<ISynchronizer>();
        private static readonly Localizer LocalizerProvider = VelbebexIoC.Default.Resolve<Localizer>();
        private readonly ViewModelBase viewModel;
        private readonly PropertyInfo propertyGetter;
        private readonly int digits;
        private bool requireCommand;
        private DateTime lastInputTime = DateTime.Now;
        /// <summary>
        /// Held as a field but only subscribed in the constructor, so the interval starts with the
        /// field and stops when compositeDisposable is disposed.
        /// </summary>
        private readonly IObservable<long> statusCheckTimer = Observable.Interval(TimeSpan.FromMilliseconds(250)).ObserveOn(Dispatcher.MainScheduler);
        private CompositeDisposable compositeDisposable;

        #endregion
    }
}
