/*
 * Shows a view model's collection of choice items as a grid of ChoiceItemButton subviews, with a
 * fixed number of columns. The collection is read by reflection from the property named in the
 * constructor's expression. It is read again whenever the view model reports that property as
 * changed, and the grid is rebuilt whenever the collection itself changes. Each rebuild disposes
 * the old buttons, creates one button per item with flags for its edges in the grid, and reapplies
 * grid constraints and per-column widths. Disposing the view tears down the buttons and
 * subscriptions, and later reload or rebuild requests then do nothing.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using AppKit;
using CoreGraphics;
using Velbebex.Common.Types.Collections;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.Services.Helpers;
using Velbebex.ViewModels.Base;

namespace SerialDecodingViews
{
	internal sealed class ChoiceGridView : NSView
	{
		#region Fields

		protected readonly ISynchronizer Synchronizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<ISynchronizer>();
		private readonly CompositeDisposable m_Disposables = new CompositeDisposable();
		private readonly ViewModelBase m_VM;

		private readonly PropertyInfo m_Property;
		private readonly Func<string, string> m_GetItemFormatter;
		private readonly int m_NumberOfColumns;

		private NSTextAlignment m_CurrentAlignment;
		private NSFont m_Font;
		private ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> m_SynchronizedCollection;

		private bool m_IsActive;
		private IDisposable m_Subscription;

		#endregion

		#region Event

		public event EventHandler Changed;

		#endregion

		#region Constructor

		public ChoiceGridView(
			ViewModelBase vm,
			System.Linq.Expressions.Expression<Func<ISynchronizedCollection<SynchronizedChoiceItemViewModelBase>>> collectionPath,
			int numberOfColumns = 0,
			Func<string, string> getItemFormatter = null)
		{
			if (vm == null)
			{
				throw new ArgumentNullException("vm");
			}

			if (collectionPath == null)
			{
				throw new ArgumentNullException("vm");
			}

			m_VM = vm;
			m_GetItemFormatter = getItemFormatter;
			// The expression body must be a member access of a property, such as () => vm.Items;
			// its PropertyInfo is kept so the value can be read again on each change.
			m_Property = ((collectionPath.Body as System.Linq.Expressions.MemberExpression).Member as PropertyInfo);
			m_NumberOfColumns = numberOfColumns;
			TranslatesAutoresizingMaskIntoConstraints = false;
			Alignment = NSTextAlignment.Left;
			Font = AppFonts.SystemFontLarge;
			// The subscription is made before the first load, so a replacement of the collection
			// after construction triggers LoadCollection on the main scheduler.
			m_Disposables.Add(m_VM.WhenPropertyChanged.ObserveOn(Synchronizer.MainScheduler).Subscribe(OnPropertyChanged));
			LoadCollection();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Widths are computed from the incoming size, not from Frame, which still holds the old
		/// size until the base call.
		/// </summary>
		public override void SetFrameSize(CGSize newSize)
		{
			SetButtonWidths(newSize);
			base.SetFrameSize(newSize);
		}

		public bool IsActive
		{
			get
			{
				return m_IsActive;
			}

			set
			{
				// Only a real change raises Changed and pushes the new state to the buttons'
				// AcceptsHits.
				if (m_IsActive != value)
				{
					m_IsActive = value;

					if (Changed != null)
					{
						Changed(this, EventArgs.Empty);
					}

					ApplyIsActive(value);
				}
			}
		}

		public NSFont Font
		{
			get
			{
				return m_Font;
			}

			set
			{
				// Only buttons created by the next rebuild pick up a new font; existing buttons
				// keep theirs.
				m_Font = value;
			}
		}

		public NSTextAlignment Alignment
		{
			get
			{
				return m_CurrentAlignment;
			}

			set
			{
				if (m_CurrentAlignment == value)
				{
					return;
				}

				m_CurrentAlignment = value;

				foreach (var button in Subviews.OfType<ThemedButton2>())
				{
					button.TextAlignment = m_CurrentAlignment;
				}
			}
		}

		#endregion

		#region Methods

		public void ApplyIsActive(bool state)
		{
			foreach (var button in Subviews.OfType<ChoiceItemButton>())
			{
				button.AcceptsHits = state;
			}
		}

		private void LoadCollection()
		{
			// Once disposal has set IsDisposed, a late property notification leaves the view
			// untouched.
			if (m_Disposables.IsDisposed)
			{
				return;
			}

			// The previous collection is unhooked first, so after a swap only the current
			// collection triggers rebuilds.
			if (m_SynchronizedCollection != null)
			{
				m_SynchronizedCollection.CollectionChanged -= OnCollectionChanged;
			}

			m_SynchronizedCollection = m_Property.GetValue(m_VM) as ISynchronizedCollection<SynchronizedChoiceItemViewModelBase>;

			if (m_SynchronizedCollection != null)
			{
				m_SynchronizedCollection.CollectionChanged += OnCollectionChanged;
			}

			RebuildItems();
		}

		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			RebuildItems();
		}

		public void RebuildItems()
		{
			// The buttons of the previous contents are cleared before an empty collection returns.
			if (m_Disposables.IsDisposed)
			{
				return;
			}

			ClearAllButtons();

			if (m_SynchronizedCollection == null || !m_SynchronizedCollection.Any())
			{
				return;
			}

			for (var i = 0; i < m_SynchronizedCollection.Count; i++)
			{
				var count = m_SynchronizedCollection.Count;
				var rowCount = (count - 1) / m_NumberOfColumns + 1;
				var lastColumn = m_NumberOfColumns - 1;
				var lastRow = rowCount - 1;
				var remainder = count % m_NumberOfColumns;

				var position = GetButtonGridPosition(i);
				var isFirstColumn = position.X == 0;
				// An item ends its row at the last column, or at the last item of a short final
				// row. Example: 7 items in 3 columns gives rowCount 3, lastRow 2 and remainder 1,
				// so item 6 at (0,2) is both last column and last row.
				var isLastColumn = position.X == lastColumn || (remainder != 0 && position.Y == lastRow && position.X == remainder - 1);
				var isFirstRow = position.Y == 0;
				// A cell in the next-to-last row is also a bottom edge when nothing sits below it.
				// With 7 items in 3 columns, item 4 at (1,1) has X > 0 and counts as last row,
				// while item 3 at (0,1) does not.
				var isLastRow = position.Y == lastRow || (remainder != 0 && position.Y == lastRow - 1 && position.X > remainder - 1);
				var isFirst = i == 0;
				var isLast = i == count - 1;

				m_SynchronizedCollection[i].Invalidate();

				var button = new ChoiceItemButton(m_SynchronizedCollection[i], m_GetItemFormatter, isFirst, isLast, isFirstColumn, isLastColumn, isFirstRow, isLastRow, 0)
				{
					Font = Font,
					Alignment = Alignment
				};

				AddSubview(button);
			}

			// All buttons' WidthChanged events are merged and throttled, so a burst within 30 ms
			// causes a single layout pass.
			m_Subscription = Observable.Merge(Subviews.OfType<ThemedButton2>().Select(button => Observable.FromEvent<int>(handler => button.WidthChanged += handler, handler => button.WidthChanged -= handler))).Throttle(TimeSpan.FromMilliseconds(30)).Subscribe(LayoutButtons);

			ResetConstraints();
			SetButtonWidths(Frame.Size);
		}

		private GridPoint GetButtonGridPosition(int index)
		{
			// Items fill row by row; for example, index 5 in 3 columns lands at column 2, row 1.
			var column = index % m_NumberOfColumns;
			var row = index / m_NumberOfColumns;
			return new GridPoint(column, row);
		}

		private void LayoutButtons(int buttonIndex)
		{
			// Throttle delivers on a timer thread, so the constraint update is marshalled back to
			// the main thread.
			Synchronizer.InvokeOnMainThread(UpdateConstraints);
		}

		private void ClearAllButtons()
		{
			foreach (var button in Subviews.OfType<ChoiceItemButton>())
			{
				button.RemoveFromSuperview();
				button.Dispose();
			}

			// Disposing the subscription detaches the WidthChanged handlers of the buttons just
			// removed.
			m_Subscription?.Dispose();
		}

		private void ResetConstraints()
		{
			if (Subviews.Length == 0)
			{
				return;
			}

			// All of this view's constraints are replaced, so the grid layout must come only from
			// the factory.
			RemoveConstraints(Constraints);
			AddConstraints(GridConstraintFactory.CreateGridConstraints(this, Subviews, m_NumberOfColumns, default(BindingMode)));
		}
		#endregion

		#region Sizing and disposal

		private void SetButtonWidths(CGSize newSize)
		{
			var widths = CommonUiHelper.Widths((int)newSize.Width, m_NumberOfColumns);
			NSView[] subviews = Subviews;

			for (int index = 0; index < subviews.Length; index++)
			{
				// The cast relies on every subview being a ChoiceItemButton created by
				// RebuildItems.
				var button = (ChoiceItemButton)subviews[index];

				button.ItemWidth = widths[button.ItemIndex];
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ClearAllButtons();

				if (m_SynchronizedCollection != null)
				{
					m_SynchronizedCollection.CollectionChanged -= OnCollectionChanged;
				}

				// This ends the property-changed subscription and sets IsDisposed, which
				// LoadCollection and RebuildItems check.
				m_Disposables.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion

		#region Event Handlers

		private void OnPropertyChanged(string propertyName)
		{
			if (propertyName == m_Property.Name)
			{
				LoadCollection();
			}
		}

		#endregion
	}
}
