/*
 * Builds an AppKit view that stacks a read-only label above a ChoiceGridView of the view model's
 * TriggerSources. The constructor creates and lays out both subviews, calls Invalidate on the view
 * model, then registers bindings. The grid and all binding subscriptions share one
 * CompositeDisposable, released when the view is disposed with disposing true.
 */
using AppKit;

using System.Reactive.Disposables;
using Foundation;
using Velbebex.ViewModels.Triggers.Properties;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Base;
using CoreGraphics;
using Velbebex.MVVM.Cocoa.Binding;

namespace SerialDecodingViews
{
	public class TriggerPulseSourceView : ThemedView
	{
		#region Private Fields

		private readonly CompositeDisposable _disposables = new CompositeDisposable();

		private TriggerPulseSourceViewModel _triggerSources;
		private ThemedTextField2 _sourceCombo;
		private ChoiceGridView _conditionCombo;

		#endregion

		#region Constructors

		public TriggerPulseSourceView(TriggerPulseSourceViewModel triggerSources)
		{
			_triggerSources = triggerSources;

			// RegisterBindings reads _sourceCombo and _conditionCombo, so the subviews must exist
			// before it runs.
			AddComponents();
			_triggerSources.Invalidate();
			RegisterBindings();
		}

		private void AddComponents()
		{
			// Non-editable, borderless and without background, so the field reads as a plain
			// label.
			_sourceCombo = new ThemedTextField2() {
				TranslatesAutoresizingMaskIntoConstraints = false,
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				Font = AppFonts.SystemFontMedium
			};
			AddSubview(_sourceCombo);

			// Each source s gets the text "Channel.Sources." followed by s.
			_conditionCombo = new ChoiceGridView(_triggerSources, () => _triggerSources.TriggerSources, 4, s => "Channel.Sources." + s);
			_disposables.Add(_conditionCombo);
			AddSubview(_conditionCombo);

			// The label spans the top edge; the grid starts 5 points below it and fills the rest,
			// so the view's height is label height plus 5 plus grid height.
			AddConstraints(new[]
			{
				NSLayoutConstraint.Create(_sourceCombo, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(_sourceCombo, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(_sourceCombo, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				
				NSLayoutConstraint.Create(_conditionCombo, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _sourceCombo, NSLayoutAttribute.Bottom, 1, 5),
				NSLayoutConstraint.Create(_conditionCombo, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(_conditionCombo, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(_conditionCombo, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
			});
		}

		private void RegisterBindings()
		{
			_disposables.Add(_sourceCombo.Localize("Triggers.TriggerSource"));
			// Drives the grid's IsActive from the view model's IsAvailable.
			_disposables.Add(_conditionCombo.AttachPropertyUp(() => _conditionCombo.IsActive, _triggerSources, () => _triggerSources.IsAvailable));

		}

		#endregion

		#region Initializers

		protected override void Dispose(bool disposing)
		{
			// Managed disposables are released only on explicit disposal, not on the finalizer
			// path.
			if (disposing)
			{
				_disposables.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion



	}
}
