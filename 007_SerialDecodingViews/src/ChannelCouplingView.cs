/*
 * Builds a macOS panel for the channel coupling option: a localized caption above a grid of
 * choices bound to the view model's Coupling and CouplingChoices. The constructor creates subviews
 * and Auto Layout constraints first, then subscriptions, then invalidates the view model. Whenever
 * IsAvailable changes, SetPopupConstraint swaps one bottom constraint, so the panel either grows
 * to hold the grid or collapses to zero height. Everything subscribed is gathered in one
 * CompositeDisposable and released in Dispose.
 */
using AppKit;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.ChannelOptions;
using System;
using System.Reactive.Disposables;

namespace SerialDecodingViews;

public class ChannelCouplingView : NSView
{
	/// <summary>
	/// Holds the localization subscription, the grid and the IsAvailable subscription, so one
	/// Dispose releases them all.
	/// </summary>
	private readonly CompositeDisposable _disposable = new CompositeDisposable();
	private ChannelCouplingOptionViewModel _viewModel;

	/// <summary>
	/// Used as the vertical gap between the caption container's bottom and the grid's top.
	/// </summary>
	private nfloat _popupLeftPadding = (nfloat) ConstantTable.c (7);

	/// <summary>
	/// Used as the grid's fixed height.
	/// </summary>
	private nfloat _popupTopPadding = (nfloat) ConstantTable.c (21);

	/// <summary>
	/// Pins the grid's bottom to this view's bottom, so the view's height covers the caption, the
	/// gap and the grid.
	/// </summary>
	private NSLayoutConstraint _actualWidthConstraint;
	/// <summary>
	/// Makes this view's bottom equal its own top, which forces the view's height to zero.
	/// </summary>
	private NSLayoutConstraint _fullWidthConstraint;
	private ThemedTextField2 _label;
	private CollectionGridView<ChannelCouplingOptionViewModel> _popup;

	public ChannelCouplingView (ChannelCouplingOptionViewModel viewModel)
	{
		_viewModel = viewModel;

		InitLayout ();
		InitBindings ();
		// Runs last, once the subviews exist and the IsAvailable handler is attached.
		_viewModel.Invalidate ();
	}

	private void InitLayout ()
	{
		var container = new NSView {TranslatesAutoresizingMaskIntoConstraints = false};

		AddSubview (container);

		_label = new ThemedTextField2 {
			TranslatesAutoresizingMaskIntoConstraints = false,
			Enabled = true,
			Editable = false,
			Bezeled = false,
			Bordered = false,
			DrawsBackground = false,
			Alignment = NSTextAlignment.Left,
			Font = AppFonts.SystemFont
		};

		container.AddSubview (_label);

		// Each choice maps to a localization key by interpolation; a choice X gives
		// "Toolbars.ChannelCouplingXText".
		_popup = new CollectionGridView<ChannelCouplingOptionViewModel> (
			_viewModel,
			vm => vm.Coupling,
			vm => vm.CouplingChoices,
			choice => $"Toolbars.ChannelCoupling{choice}Text",
			null,
			default (BindingMode),
			true,
			3,
			null,
			-1,
			-1
		);

		_disposable.Add (_popup);
		AddSubview (_popup);

		// Added below as the starting state; the first SetPopupConstraint call removes it before
		// adding a bottom constraint.
		_actualWidthConstraint = NSLayoutConstraint.Create (
			_popup, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, multiplier: 1, constant: 0);

		_fullWidthConstraint = NSLayoutConstraint.Create (
			this, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, multiplier: 1, constant: 0);

		// The caption hugs the container's left and bottom edges; the top and right inequalities
		// let it be smaller than the container.
		container.AddConstraints (new[] {
			NSLayoutConstraint.Create (_label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, container, NSLayoutAttribute.Left, multiplier: 1, constant: 0),
			NSLayoutConstraint.Create (_label, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, container, NSLayoutAttribute.Top, multiplier: 1, constant: 0),
			NSLayoutConstraint.Create (_label, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, container, NSLayoutAttribute.Bottom, multiplier: 1, constant: 0),
			NSLayoutConstraint.Create (_label, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, container, NSLayoutAttribute.Right, multiplier: 1, constant: 0)
		});

		AddConstraints (new[] {
			NSLayoutConstraint.Create (container, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, multiplier: 1, constant: 0),
			NSLayoutConstraint.Create (container, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, multiplier: 1, constant: 0),
			NSLayoutConstraint.Create (container, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, multiplier: 1, constant: 0),
			
			NSLayoutConstraint.Create (
				container, NSLayoutAttribute.Height, NSLayoutRelation.Equal, multiplier: 1, constant: ConstantTable.a (19)),
			
			NSLayoutConstraint.Create (
				_popup, NSLayoutAttribute.Top, NSLayoutRelation.Equal, container, NSLayoutAttribute.Bottom,
				multiplier: 1, constant: _popupLeftPadding), 
			
			NSLayoutConstraint.Create (
				_popup, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left,
				multiplier: 1, constant: 0), 
			
			NSLayoutConstraint.Create (
				_popup, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right,
				multiplier: 1, constant: 0), 
			
			_actualWidthConstraint, 
			
			NSLayoutConstraint.Create (
				_popup, NSLayoutAttribute.Height, NSLayoutRelation.Equal, multiplier: 1, constant: _popupTopPadding)
			});
	}

	private void InitBindings ()
	{
		_disposable.Add (_label.Localize ("Toolbars.ChannelCouplingOptionLabel"));
		_disposable.Add (_popup);
		_disposable.Add (_viewModel.AttachMethodUp<ChannelCouplingOptionViewModel, bool> (() => _viewModel.IsAvailable, SetPopupConstraint));
	}
	
	/// <summary>
	/// With disposing false, the managed subscriptions are left alone and only the base class
	/// cleans up.
	/// </summary>
	protected override void Dispose (bool disposing)
 	{
		 if (disposing) {
			 _disposable.Dispose ();
		 }
		
		 base.Dispose (disposing);
	}

	/// <summary>
	/// Removes both bottom constraints before adding one, so the two are never active together and
	/// would not conflict.
	/// </summary>
	private void SetPopupConstraint (bool enabled)
	{
		if (Constraints.Contains (_actualWidthConstraint)) {
			RemoveConstraint (_actualWidthConstraint);
		}

		if (Constraints.Contains (_fullWidthConstraint)) {
			RemoveConstraint (_fullWidthConstraint);
		}
		
		AddConstraint (enabled ? _actualWidthConstraint : _fullWidthConstraint);
	}
}
