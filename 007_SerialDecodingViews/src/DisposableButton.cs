/*
 * An AppKit button that collects disposables handed to it and releases them all, then itself, when
 * DisposeAll is called.
 */
using System;
using System.Reactive.Disposables;
using AppKit;

namespace SerialDecodingViews
{
	public class DisposableButton : NSButton
	{
		readonly CompositeDisposable _disposables = new CompositeDisposable();

		public void TrackDisposable(IDisposable disposable)
		{
			_disposables.Add(disposable);
		}

		public void DisposeAll()
		{
			if (_disposables != null)
			{
				_disposables.Dispose();
			}
			base.Dispose();
		}
	}
}
