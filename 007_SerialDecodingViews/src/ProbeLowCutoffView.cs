/*
 * Builds a macOS panel for a probe's low cutoff setting. A localized label sits on top. Below it
 * are scroll buttons wrapped around a transparent button, which hosts a range input showing the
 * view model's Threshold. The constructor creates the views first, then the bindings, and only
 * then calls Invalidate on the view model, so every binding is attached before that call. Every
 * subscription, child control and handler removal is collected in one CompositeDisposable, which
 * Dispose releases.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options;

namespace SerialDecodingViews
{
	
	public class ProbeLowCutoffView : NSView
	{
		readonly ProbeOptionsLowCutoffFrequencyViewModel _vm;
		readonly CompositeDisposable _subs = new CompositeDisposable();
		
		NSButton _btn;
		RangeInputView<ProbeOptionsLowCutoffFrequencyViewModel> _lw;
		
		/// <summary>
		/// Built around _btn, so its left and right buttons flank the range input's host.
		/// </summary>
		ScrollButtons _tc;
		
		
		
		public ProbeLowCutoffView(ProbeOptionsLowCutoffFrequencyViewModel cit)
		{
			_vm = cit;
			InitView();
			InitBindings();
			_vm.Invalidate();
		}
		
		
		
		void InitView()
		{
			var label = ControlFactory.MakeLabel(_subs, this, false);
			ControlFactory.LocalizeTextField(label, "Probes.LowCutoff", _subs);
			
			_btn = new NSButton() { TranslatesAutoresizingMaskIntoConstraints = false, Transparent = true };
			AddSubview(_btn);
			
			// The input gets accessors for Threshold and Range; it is disposed with the panel but
			// is a subview of the transparent button.
			_lw = new RangeInputView<ProbeOptionsLowCutoffFrequencyViewModel>(
				_vm, _vm => _vm.Threshold, _vm => _vm.Range, 3, null
			) { IsPopupEnabled = true, IsEnabled = true, TranslatesAutoresizingMaskIntoConstraints = false, HasBackground = false, TextFont = AppFonts.SystemFontMedium };
			_subs.Add(_lw);
			_btn.AddSubview(_lw);
			
			// Inequality edges let the input be smaller than the button while the center
			// constraints keep it centered, with a 2-point horizontal inset.
			_btn.AddConstraints(new NSLayoutConstraint[] {
				NSLayoutConstraint.Create(_lw, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, _btn, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(_lw, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, _btn, NSLayoutAttribute.Left, 1, 2),
				NSLayoutConstraint.Create(_lw, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, _btn, NSLayoutAttribute.Right, 1, -2),
				NSLayoutConstraint.Create(_lw, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, _btn, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(_lw, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, _btn, NSLayoutAttribute.CenterX, 1, 0),
				NSLayoutConstraint.Create(_lw, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _btn, NSLayoutAttribute.CenterY, 1, 0)
			});
			
			_tc = new ScrollButtons(_btn, true) { ButtonWidth = 20, TranslatesAutoresizingMaskIntoConstraints = false };
			_subs.Add(_tc);
			_tc.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
			_tc.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
			AddSubview(_tc);
			
			// The label spans the top and the scroll buttons fill from 2 points below it to the
			// bottom, so height is label plus buttons.
			AddConstraints(new NSLayoutConstraint[] {
				NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(_tc, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1, 2),
				NSLayoutConstraint.Create(_tc, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(_tc, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(_tc, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0)
			});
		}
		
		void InitBindings()
		{
			_btn.Activated += Action;
			// Registering the removal as a disposable lets Dispose detach the click handler
			// together with the other bindings.
			_subs.Add(Disposable.Create(UnSubscribe));
			// Input text is reformatted with FormatEngineeringNumber whenever Threshold changes.
			IDisposable localization = _lw.Localize(() => _lw.Text, _vm, new Expression<Func<object>>[] { () => _vm.Threshold }, ValueConverters.FormatEngineeringNumber);
			_subs.Add(localization);
			// Enabled drives the input here and the scroll buttons below through two separate
			// attachments.
			_subs.Add(_vm.AttachMethodUp(() => _vm.Enabled, (e) => {
				_lw.IsEnabled = e;
			}));
			_subs.Add(_vm.AttachMethodUp(() => _vm.Enabled, (e) => {
				_tc.IsEnabled = e;
			}));
			// Right button runs IncreaseCommand, left runs DecreaseCommand.
			_subs.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_tc.RightButton, _vm.IncreaseCommand));
			_subs.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_tc.LeftButton, _vm.DecreaseCommand));
		}
		
		void Action(object sender, EventArgs e)
		{
			// A click on the transparent host refreshes the input only while the view model is
			// enabled.
			if (_vm.Enabled)
				_lw.Refresh();
		}
		
		void UnSubscribe()
		{
			_btn.Activated -= Action;
		}
		
		protected override void Dispose(bool disposing)
		{
			// Managed resources are released only on explicit disposal, not from the finalizer
			// path.
			if (disposing)
			{
				_subs.Dispose();
			}
			
			base.Dispose(disposing);
		}
	}
}
