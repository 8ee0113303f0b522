/*
 * Declares a sealed specialization of the generic RequestRegister for MemberHeaderView whose
 * constructor is empty, so every behaviour comes from the base class.
 */
using AppKit;
using Foundation;
using System.CodeDom.Compiler;
using Velbebex.ViewModels;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.Viewports.ViewsOptionsPanel;
using Velbebex.Helpers.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Velbebex.MVVM.Cocoa;
using System.Xml.Serialization;
using Velbebex.ViewModels.Base;
using Velbebex.Common.Types.Collections;
using System.Linq.Expressions;

namespace SerialDecodingViews
{
	sealed class ViewportRequestRegister : RequestRegister<MemberHeaderView>
	{

		public ViewportRequestRegister()
		{
		}
	}
}
