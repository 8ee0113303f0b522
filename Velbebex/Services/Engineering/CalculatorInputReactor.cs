/*
 * Keeps the calculator keys pushed into Input as typed text, and after each accepted key tries to
 * write that text, read with the chosen prefix, to the property picked by the expression. The
 * prefix comes from an exponent chosen among the magnitudes the limit spans. The view model's
 * errors hold text that does not parse or lies outside the limit. ValueChanged and UnitChanged
 * tell the view what to redraw, and Dispose ends both subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace Velbebex.Services.Engineering
{
    /// <summary>
    /// Calculator input for one EngineeringNumber property of a view model. Each key changes the
    /// typed text; text that parses as an engineering number in the chosen unit and lies within
    /// the limit is written to the property at once, other text is kept as the property's error.
    /// </summary>
    public class CalculatorInputReactor<T> : IReactor where T : ViewModelBase
    {
        /// <summary>
        /// These are the key strings besides digits, "-" and the decimal separator; "Mag" is
        /// followed by the index of a magnitude.
        /// </summary>
        private const string BackInput = "Bak";
        private const string MagnitudeInput = "Mag";
        private const int MaxMagnitudes = 4;

        private readonly T _viewModel;
        private readonly PropertyInfo _property;
        private readonly Func<T, Range<EngineeringNumber>> _getLimit;
        private readonly Func<int> _precision;
        private readonly Subject<string> _input = new Subject<string>();
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();
        /// <summary>
        /// While this is empty, Value shows the bound value and outside changes reach ValueChanged.
        /// _exponent is the chosen prefix's offset from UnitPrefixIndex in Prefixes.
        /// </summary>
        private string _typed = string.Empty;
        private int _exponent;

        public CalculatorInputReactor(T viewModel, Expression<Func<T, EngineeringNumber>> getPropertyExpression,
            Expression<Func<T, Range<EngineeringNumber>>> getLimitPropertyExpression, Func<int> precision)
        {
            _viewModel = viewModel;
            _getLimit = getLimitPropertyExpression.Compile();
            _precision = precision;
            // The body may be wrapped in a conversion, a UnaryExpression, so its operand is tried
            // too; the property is then looked up by name on the view model's runtime type.
            var member = getPropertyExpression.Body as MemberExpression ??
                         (getPropertyExpression.Body as UnaryExpression)?.Operand as MemberExpression;
            _property = viewModel.GetType().GetProperty(member.Member.Name);
            _exponent = EngineeringNumber.PrefixExponent(Current?.Value ?? 0);

            _subscriptions.Add(_input.Subscribe(OnInput));
            // A value set from elsewhere is shown unless the user is typing one.
            _subscriptions.Add(viewModel.WhenPropertyChanged
                .Where(name => name == _property.Name && _typed.Length == 0)
                .Subscribe(_ => ValueChanged?.Invoke(Value)));
        }

        public event Action<string> ValueChanged;

        public event Action<string> UnitChanged;

        public IObserver<string> Input => _input;

        public string Value
        {
            get
            {
                if (_typed.Length > 0)
                    return _typed;
                var current = Current;
                if (current == null)
                    return string.Empty;
                // Math.Round accepts only 0 to 15 decimals, so the precision is clamped. With
                // exponent -1 and a value of 0.0015, 0.0015 / 1000^-1 is 1.5, shown as "1.500" at
                // precision 3.
                var decimals = Math.Max(0, Math.Min(15, _precision()));
                return Math.Round(current.Value / Math.Pow(1000, _exponent), decimals)
                    .ToString("F" + decimals, CultureInfo.CurrentCulture);
            }
        }

        public string Unit => UnitOf(_exponent);

        public IList<string> Magnitudes => MagnitudeExponents().Select(UnitOf).ToList();

        private EngineeringNumber Current => _property.GetValue(_viewModel) as EngineeringNumber;

        /// <summary>
        /// This is the unit of the current value, else that of the limit's maximum, else the empty
        /// unit.
        /// </summary>
        private EngineeringUnit EngineeringUnit => Current?.Unit ?? _getLimit(_viewModel)?.Max?.Unit ?? EngineeringUnit.Empty;

        public void Reset(bool notify)
        {
            _typed = string.Empty;
            _viewModel.SetErrors(_property.Name, new List<string>());
            if (!notify)
                return;
            ValueChanged?.Invoke(Value);
            UnitChanged?.Invoke(Unit);
        }

        private string UnitOf(int exponent)
        {
            return EngineeringNumber.Prefixes[EngineeringNumber.UnitPrefixIndex + exponent] +
                   new EngineeringNumber(0, EngineeringUnit).Symbol;
        }

        /// <summary>
        /// From the prefix of the smallest non-zero bound of the limit to that of the largest, at
        /// most four, ending with the largest.
        /// </summary>
        private IEnumerable<int> MagnitudeExponents()
        {
            var limit = _getLimit(_viewModel);
            if (limit?.Min == null || limit.Max == null)
                return Enumerable.Empty<int>();
            var bounds = new[] { Math.Abs(limit.Min.Value), Math.Abs(limit.Max.Value) };
            var highest = EngineeringNumber.PrefixExponent(bounds.Max());
            // A zero bound has no prefix to start from, and when both bounds are zero the smallest
            // is 0. With prefix exponents 2 for the largest and -2 for the smallest, lowest is
            // max(-2, 2 - 4 + 1) = -1, giving -1, 0, 1, 2.
            var smallest = bounds.Where(b => b > 0).DefaultIfEmpty(0).Min();
            var lowest = Math.Max(EngineeringNumber.PrefixExponent(smallest), highest - MaxMagnitudes + 1);
            return Enumerable.Range(lowest, highest - lowest + 1);
        }

        private void OnInput(string input)
        {
            var separator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            if (input == BackInput)
            {
                // Backspace on empty text changes nothing and raises nothing.
                if (_typed.Length == 0)
                    return;
                _typed = _typed.Substring(0, _typed.Length - 1);
            }
            else if (input == "-")
            {
                // The minus key toggles the sign, so two presses undo each other.
                _typed = _typed.StartsWith("-", StringComparison.Ordinal) ? _typed.Substring(1) : "-" + _typed;
            }
            else if (input == separator)
            {
                if (_typed.Contains(separator))
                    return;
                // A second separator is ignored. One typed first, or after a lone minus, gets a
                // leading 0.
                _typed += (_typed.Length == 0 || _typed == "-" ? "0" : string.Empty) + separator;
            }
            else if (input.Length == 1 && char.IsDigit(input[0]))
            {
                _typed += input;
            }
            else if (!ChooseMagnitude(input))
            {
                return;
            }

            // Each accepted key, a magnitude change included, commits the typed text again, so
            // choosing a new prefix rescales what was typed.
            Commit();
            ValueChanged?.Invoke(Value);
        }

        /// <summary>
        /// Takes "MagN" (the Nth of the magnitudes) or a prefix letter as the unit typed in.
        /// </summary>
        private bool ChooseMagnitude(string input)
        {
            if (string.IsNullOrEmpty(input))
                return false;
            var exponents = MagnitudeExponents().ToList();
            // A prefix letter gives its position among the magnitudes, and "MagN" gives N, or -1
            // when N is not a number. Out-of-range indexes are refused.
            var index = !input.StartsWith(MagnitudeInput, StringComparison.Ordinal)
                ? exponents.FindIndex(e => EngineeringNumber.Prefixes[EngineeringNumber.UnitPrefixIndex + e] == input)
                : int.TryParse(input.Substring(MagnitudeInput.Length), out var i) ? i : -1;
            if (index < 0 || index >= exponents.Count)
                return false;
            _exponent = exponents[index];
            UnitChanged?.Invoke(Unit);
            return true;
        }

        private void Commit()
        {
            // Empty text or a lone minus is left as it is: no value is written and the errors
            // stay.
            if (_typed.Length == 0 || _typed == "-")
                return;
            var limit = _getLimit(_viewModel);
            var prefix = EngineeringNumber.Prefixes[EngineeringNumber.UnitPrefixIndex + _exponent];
            // The limit bounds are inclusive. If the prefix for the exponent is "k", typed "2.5"
            // becomes "2.5k", read as 2500.
            if (EngineeringParser.TryParseString(_typed + prefix, EngineeringUnit, out var number) &&
                (limit == null || (number.Value >= limit.Min.Value && number.Value <= limit.Max.Value)))
            {
                _viewModel.SetErrors(_property.Name, new List<string>());
                _property.SetValue(_viewModel, number);
                return;
            }

            // The property keeps its last good value, and the rejected text with its prefix
            // becomes the error.
            _viewModel.SetErrors(_property.Name, new List<string> { _typed + prefix });
        }

        public void Dispose()
        {
            // This ends both subscriptions and disposes the subject behind Input, so Input is not
            // to be used afterwards.
            _subscriptions.Dispose();
            _input.Dispose();
        }
    }
}
