/*
 * Extends the popup settings base with a BindingFactory delegate taking an object and an
 * expression and returning an IDisposable; one constructor copies other settings.
 */
using System;
using System.Linq.Expressions;
using Velbebex.Services.PopupService;

namespace SerialDecodingViews
{
	public class MacPopupSettings : PopupSettingsBase
	{
        public Func<object, Expression<Func<object>>, IDisposable> BindingFactory { get; set; }

        public MacPopupSettings()
        { }

        public MacPopupSettings(IPopupSettings other)
            : base(other)
        { }
	}
}
