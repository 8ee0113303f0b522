/*
 * Shows a collapsible block holding a read-only label and a direction selector, both driven by a
 * TriggerDirectionViewModel. The constructor creates the two subviews, lays them out, binds them
 * to the view model and then subscribes to the available-direction collection, in that order,
 * because the constraints and bindings refer to the subviews made first. Whenever that collection
 * changes, the selector's maximum width is recomputed from its item count. Dispose removes the
 * subscription and releases the bindings.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.Helpers.Triggers;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Triggers.Properties;

namespace SerialDecodingViews
{
	public class TriggerDirectionView : CollapsibleView
	{
		#region Fields

		/// <summary>
		/// These bound the item count in CalculateWidth. The maximum is also the divisor there, so
		/// three or more items let the selector span the full width.
		/// </summary>
		private const int ComboBoxMinItemsToDisplay = 1;
		private const int ComboBoxMaxItemsToDisplay = 3;

		private static readonly Localizer Localizer = VelbebexIoC.Default.Resolve<Localizer>();

		private TriggerDirectionViewModel _viewModel;
		private CollectionGridView<TriggerDirectionViewModel> _comboBox;
		private ThemedTextField2 _textField;
		private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();
		private NSLayoutConstraint _widthConstraint;

		#endregion Fields

		#region Constructors

		public TriggerDirectionView(TriggerDirectionViewModel vm)
		{
			_viewModel = vm;

			ConfigureComponents();
			InitConstraints();
			BindProperties();
			SetupObservers();
			// Invalidate runs after the bindings and observers are set up, so they read the
			// current state.
			_viewModel.Invalidate();
		}

		#endregion Constructors

		private void ConfigureComponents()
		{
			_textField = new ThemedTextField2
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				Font = AppFonts.SystemFont
			};

			AddSubview(_textField);

			// The selected value comes from CurrentDirection and the options from
			// AvailableDirectionCollection. Each option's text comes from a localization key built
			// from its direction.
			_comboBox = new CollectionGridView<TriggerDirectionViewModel>(_viewModel, vm => vm.CurrentDirection, vm => vm.AvailableDirectionCollection,
				direction => $"Toolbars.Triggering.Direction.{direction}", null, default(BindingMode), true, 3, null, -1, -1);

			AddSubview(_comboBox);

			// Turns off autoresizing on every subview, including the selector, so only the
			// constraints below position them.
			Array.ForEach(Subviews, subView => subView.TranslatesAutoresizingMaskIntoConstraints = false);
		}

		private void InitConstraints()
		{
			// The collapsed constraint pins the bottom to the top, which gives zero height. The
			// expanded one lets the selector's bottom set this view's bottom. Only the expanded
			// one is added below.
			CollapsedConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0);
			ExpandedConstraint = NSLayoutConstraint.Create(_comboBox, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0);
			_widthConstraint = NSLayoutConstraint.Create(_comboBox, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0);

			AddConstraints(new[]
			{
				NSLayoutConstraint.Create(_textField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(_textField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(_textField, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(_comboBox, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _textField, NSLayoutAttribute.Bottom, 1, 5),
				NSLayoutConstraint.Create(_comboBox, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(_comboBox, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(_comboBox, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),
				ExpandedConstraint
			});

			CalculateWidth();
		}

		private void BindProperties()
		{
			// The selector's IsActive follows the view model's IsAvailable. Each returned handle
			// goes into the composite, so disposing it releases both bindings together.
			_compositeDisposable.Add((IDisposable)_comboBox.AttachPropertyUp(() => _comboBox.IsActive, _viewModel, () => _viewModel.IsAvailable));

			// The label text is rebuilt from CurrentTriggerType each time that property changes.
			_compositeDisposable.Add(_textField.Localize(() => _textField.StringValue, _viewModel, new Expression<Func<object>>[] { () => _viewModel.CurrentTriggerType },
				values => "\\{}" + Localizer.GetString(TriggerLocalisations.DirectionLabelConverter(_viewModel.CurrentTriggerType))));
		}

		private void SetupObservers()
		{
			_viewModel.AvailableDirectionCollection.CollectionChanged += OnCollectionChanged;
		}

		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			CalculateWidth();
		}

		private void RemoveObservers()
		{
			_viewModel.AvailableDirectionCollection.CollectionChanged -= OnCollectionChanged;
		}

		private void CalculateWidth()
		{
			// On the first call, the constraint created in InitConstraints was never added, so
			// nothing is removed. Later calls remove the one added by the previous call before
			// adding a new one.
			if (Constraints.Contains(_widthConstraint))
				RemoveConstraint(_widthConstraint);

			// The count is clamped to 1..3. For example, 2 directions give a multiplier of 2/3, an
			// empty collection gives 1/3, and 5 directions give 1.
			var count = (nfloat)Math.Min(Math.Max(_viewModel.AvailableDirectionCollection.Count, ComboBoxMinItemsToDisplay), ComboBoxMaxItemsToDisplay);

			// The right edge is pinned at most at count/3 of this view's right edge. Because it is
			// LessThanOrEqual, like the full-width right constraint from InitConstraints, both can
			// be satisfied together.
			_widthConstraint = NSLayoutConstraint.Create(_comboBox, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual,
				this, NSLayoutAttribute.Right, count / ComboBoxMaxItemsToDisplay, 0);

			AddConstraint(_widthConstraint);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unsubscribing means changes to the collection no longer call CalculateWidth on
				// this view after it is disposed.
				RemoveObservers();
				_compositeDisposable.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
