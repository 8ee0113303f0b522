/*
 * Registers an action for a view-model property through the view model's AttachMethodUp, and sends
 * each callback to the main thread using an ISynchronizer resolved from the default container.
 */
using System;
using System.Linq.Expressions;

using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;


namespace Velbebex.MVVM.Cocoa
{
	public static class CocoaContainerExtensions
	{
		public static System.IDisposable AttachMethodUp<TProp>(this Foundation.NSObject viewObject, ViewModelBase vm, Expression<Func<TProp>> viewModelProperty, Action<TProp> action)
		{
			// A missing view model gives back a null handle rather than throwing, so callers must
			// check before disposing.
			if (vm == null)
				return null;

			return vm.AttachMethodUp(viewModelProperty, (obj) =>
			 {
					 VelbebexIoC.Default.Resolve<ISynchronizer>().InvokeOnMainThread(() =>
					{
							action?.Invoke(obj);
					 });
			 });
		}
	}
}
