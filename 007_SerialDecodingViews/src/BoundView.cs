using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Linq.Expressions;
using System.Windows.Input;
using AppKit;
using Velbebex.MVVM.Base;
using Foundation;

namespace SerialDecodingViews
{
	public class BoundView<T> : NSView where T : ViewModelBase
	{
		private readonly CompositeDisposable _disposables;
		private readonly T _viewModel;

		private readonly int _numberOfColumns;
		private Int32[] _rowConstraints;

		/// <summary>
		/// Layout Manager
		/// </summary>
		private BindingSelector<T> _layoutManager;

		private Boolean _isActive;
		public event EventHandler SubviewChanged;

		/// <summary>
		/// Accessor for the binding mode.
		/// </summary>
		public BindingMode Layout { get; }

		public Boolean IsActive
		{
			get => _isActive;
			set
			{
				// Listeners and buttons are told only when the value actually changes, so setting
				// the same value twice raises no event.
				if (value != _isActive)
				{
					_isActive = value;
					// The event fires before the buttons get the new value, so handlers still see
					// the old button themes.
					SubviewChanged?.Invoke(this, EventArgs.Empty);
					SetIsActive(value);
				}
			}
		}

		#region Constructor

		public BoundView(T viewModel, BindingMode layout = BindingMode.LayoutByRows, Int32 numberOfColumns = Int32.MaxValue)
		{
			_disposables = new CompositeDisposable();
			_isActive = false;
			_viewModel = viewModel;
			TranslatesAutoresizingMaskIntoConstraints = false;
			_numberOfColumns = numberOfColumns;

			Layout = layout;

			_layoutManager = new BindingSelector<T>(_viewModel, layout, numberOfColumns);
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Creates a button bound to the view model and adds it as a subview.
		/// </summary>
		public ThemedButton2 Bind(ICommand iCommand,
			Expression<Func<T, bool>> sourceProperty,
			string titleString,
			string ceilingString = null,
			Func<string, string> texter = null,
			Func<string, string> transformer = null,
			bool radioButton = true,
			bool autoToggle = false,
			bool followMove = false,
			int customWidth = -1,
			int customHeight = -1)
		{
			var newPressButton = _layoutManager.CreateBinding(iCommand,
				sourceProperty,
				titleString,
				ceilingString,
				texter,
				transformer,
				radioButton,
				autoToggle,
				followMove,
				customWidth,
				customHeight);

			newPressButton.Font = AppFonts.SystemFont;
			// The new button is added before Relayout, so the constraints are built for every
			// button, the new one included.
			AddSubview(newPressButton);
			Relayout();

			newPressButton.WidthChanged += OnButtonWidthChanged;
			return newPressButton;
		}
		#endregion

		#region Additional Methods and Properties

		/// <summary>
		/// A button's width change only triggers a constraint update and does not rebuild the
		/// layout; the width argument is unused.
		/// </summary>
		private void OnButtonWidthChanged(int foo ) => UpdateConstraints();

		/// <summary>
		/// Remove any current constraints and adds new ones.
		/// </summary>
		private void Relayout()
		{
			if (Subviews.Length == 0) return;

			// All existing constraints are dropped first so the rebuilt set does not conflict with
			// the old one.
			RemoveConstraints(Constraints);
			AddConstraints(_layoutManager.GetConstraints(this, Subviews));
		}

		private void SetIsActive(bool hackedMode)
		{
			var listOfPressButtons = Subviews.OfType<ThemedButton2>();
			// Only ThemedButton2 subviews follow the setting; other subviews are left as they are.
			foreach (var pb in listOfPressButtons) pb.IsActive = hackedMode;

		}
		#endregion

		#region Disposal

		protected override void Dispose(bool disposing)
		{ 
			if (disposing) 
			{ 
				var listOfPressButtons = Subviews.OfType<ThemedButton2>();
				foreach (var pb in listOfPressButtons)
				{
					pb.RemoveFromSuperview();
					// The handler is detached before disposal so a width change from a disposing
					// button cannot reach this view.
					pb.WidthChanged -= OnButtonWidthChanged;
					pb.Dispose();
				}
				_disposables.Dispose();
			} 
			// Let the base class do its own bookkeeping.
			base.Dispose (disposing); 
		}
		#endregion
	}
}
