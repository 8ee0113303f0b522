/*
 * Renders one serial-decoding field as a 22-point-high themed button whose title and colours
 * follow the field's view model. The constructor fixes the height, attaches the name and enabled
 * bindings and the toggle command, then calls Invalidate on the view model.
 */
using AppKit;
using Foundation;
using ObjCRuntime;
using Velbebex.MVVM;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;
using CoreGraphics;
using Velbebex.Helpers;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.SerialDecoding.Table;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Fields;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;

namespace SerialDecodingViews
{
	public class FieldItemCell : ThemedButton3
	{
		private readonly SerialDecodingFieldItemViewModel _fieldsItem;
		private readonly CompositeDisposable _disposables = new CompositeDisposable();

		public FieldItemCell(SerialDecodingFieldItemViewModel fieldsItem)
		{
			_fieldsItem = fieldsItem;

			AddConstraint();
			AddSubviews();

			// Invalidate is called only after all three bindings are attached, so it runs with the
			// title, state and command handlers already in place.
			_fieldsItem.Invalidate();
		}


	    private void AddConstraint()
	    {
            TranslatesAutoresizingMaskIntoConstraints = false;

	        AddConstraints(new NSLayoutConstraint[]
	        {
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 0, 22)
	        });
        }


        private void AddSubviews()
		{
			_disposables.Add(_fieldsItem.AttachMethodUp(() => _fieldsItem.Name, s => Title = s));
			_disposables.Add(_fieldsItem.AttachMethodUp(() => _fieldsItem.Enabled, e => SetState(e)));

			_disposables.Add(CommandBindingExtensions.BindCommand(this, _fieldsItem.ToggleEnabled));
		}

		/// <summary>
		/// Enabled fields get the hover background with dark text, and disabled fields the plain
		/// button background with mid text, so the state shows without a separate indicator.
		/// </summary>
		private void SetState(bool enabled)
		{
			if (enabled)
			{
				BackgroundTheme = ThemeArgs.LightButtonHover;
				TextTheme = ThemeArgs.DarkText;
			}
			else
			{
				BackgroundTheme = ThemeArgs.LightButton;
				TextTheme = ThemeArgs.MidText;
			}
		}
	}
}
