/*
 * Builds a macOS AppKit view with two icon buttons side by side that raise and lower a font size
 * through view-model commands. The constructor first creates the buttons and their constraints,
 * then binds each button to its command. The buttons and the bindings are collected in one
 * disposable group, which is released when the view is disposed.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.ViewModels.SerialDecoding.Table.Controls;

namespace SerialDecodingViews
{
	public class FontSizeButtonsView : NSView
	{
		private readonly SerialDecodingTableFontSizeViewModel viewModel;
		private ThemedButton3 fontUpButton;
		private ThemedButton3 fontDownButton;
		/// <summary>
		/// Holds both buttons and both command bindings, so one Dispose call releases all four.
		/// </summary>
		private readonly CompositeDisposable disposables = new CompositeDisposable();

		public FontSizeButtonsView(SerialDecodingTableFontSizeViewModel viewModel)
		{
			this.viewModel = viewModel;
			CreateSubviews();
			// Must run after CreateSubviews, because it reads the button fields, which are still
			// null before then.
			BindCommands();
		}

		private void CreateSubviews()
		{
			// Disables autoresizing-mask translation so the constraints added by this view and by
			// its parent decide where it sits.
			TranslatesAutoresizingMaskIntoConstraints = false;
			// The string is passed as the icon name.
			fontUpButton = CreateButton("SerialDecoding.FontSizeUp");
			fontDownButton = CreateButton("SerialDecoding.FontSizeDown");
			AddSubview(fontUpButton);
			AddSubview(fontDownButton);
			AddLayoutConstraints();
		}

		private void AddLayoutConstraints()
		{
			// The up button is pinned to the top, left and bottom, and is 22 wide. The down button
			// starts 2 points to its right, is 22 wide and is pinned to the right edge. The view
			// therefore resolves to 22 + 2 + 22 = 46 points wide.
			var nsLayoutConstraints = new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create((NSObject)fontUpButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, (NSObject)this, NSLayoutAttribute.Top, 1.0f, 0.0f),
				NSLayoutConstraint.Create((NSObject)fontUpButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, (NSObject)this, NSLayoutAttribute.Left, 1.0f, 0.0f),
				NSLayoutConstraint.Create((NSObject)fontUpButton, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, (NSObject)fontDownButton, NSLayoutAttribute.Left, 1.0f, 0.0f),
				NSLayoutConstraint.Create((NSObject)fontUpButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, (NSObject)this, NSLayoutAttribute.Bottom, 1.0f, 0.0f),
				NSLayoutConstraint.Create((NSObject)fontUpButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, 22f),
				NSLayoutConstraint.Create((NSObject)fontDownButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, (NSObject)this, NSLayoutAttribute.Top, 1.0f, 0.0f),
				NSLayoutConstraint.Create((NSObject)fontDownButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, (NSObject)fontUpButton, NSLayoutAttribute.Right, 1.0f, 2f),
				NSLayoutConstraint.Create((NSObject)fontDownButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, (NSObject)this, NSLayoutAttribute.Right, 1.0f, 0.0f),
				NSLayoutConstraint.Create((NSObject)fontDownButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, (NSObject)this, NSLayoutAttribute.Bottom, 1.0f, 0.0f),
				NSLayoutConstraint.Create((NSObject)fontDownButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, 22f)
			};
			AddConstraints(nsLayoutConstraints);
		}

		private ThemedButton3 CreateButton(string iconName)
		{
			var button = new ThemedButton3
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				ImagePosition = NSCellImagePosition.ImageAbove,
				BorderWidth = 1.0f,
				RoundedCornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge,
				IconName = iconName,
				ImageSize = new CGSize(20L, 19L)
			};

			// Registers the button so it is disposed together with this view.
			disposables.Add(button);

			return button;
		}

		private void BindCommands()
		{
			disposables.Add(CommandBindingExtensions.BindCommand(fontUpButton, viewModel.FontUp));
			disposables.Add(CommandBindingExtensions.BindCommand(fontDownButton, viewModel.FontDown));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Runs only on the disposing path, not from a finalizer, so the managed buttons
				// and bindings are released here.
				disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
