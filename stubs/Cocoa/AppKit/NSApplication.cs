// Stand-in for the macOS framework type AppKit.NSApplication, headless: a main loop on the main thread,
// fed by a SynchronizationContext and by the text host's commands (see NSApplication.Host.cs).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Foundation;

namespace AppKit
{
	public partial class NSApplication : NSResponder
	{
		static readonly object sharedLock = new object ();
		static NSApplication shared;

		readonly BlockingCollection<Action> queue = new BlockingCollection<Action> ();
		readonly List<NSWindow> windows = new List<NSWindow> ();
		readonly Stack<ModalSession> modalSessions = new Stack<ModalSession> ();
		Thread mainThread;
		bool launched;

		class ModalSession
		{
			public NSWindow Window;
			public bool Stopped;
			public nint Code;
		}

		/// <summary>Posts to the main loop, so synchronizers and awaits come back to the main thread.</summary>
		class MainThreadContext : SynchronizationContext
		{
			public override void Post (SendOrPostCallback d, object state)
			{
				SharedApplication.PostToMainThread (() => d (state));
			}

			public override void Send (SendOrPostCallback d, object state)
			{
				SharedApplication.RunOnMainThread (() => d (state));
			}

			public override SynchronizationContext CreateCopy ()
			{
				return this;
			}
		}

		public static NSApplication SharedApplication {
			get {
				lock (sharedLock)
					return shared ??= new NSApplication ();
			}
		}

		/// <summary>Makes the calling thread the main thread.</summary>
		public static void Init ()
		{
			var app = SharedApplication;
			app.mainThread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext (new MainThreadContext ());
		}

		public NSApplicationDelegate Delegate { get; set; }

		public NSMenu MainMenu { get; set; }

		public bool Active { get; private set; }

		public bool Terminated { get; private set; }

		public NSWindow[] Windows {
			get {
				lock (windows)
					return windows.ToArray ();
			}
		}

		public NSWindow ModalWindow => modalSessions.Count > 0 ? modalSessions.Peek ().Window : null;

		internal void AddWindow (NSWindow window)
		{
			lock (windows)
				windows.Add (window);
		}

		internal void RemoveWindow (NSWindow window)
		{
			lock (windows)
				windows.Remove (window);
		}

		public void ActivateIgnoringOtherApps (bool flag)
		{
			Active = true;
		}

		/// <summary>
		/// Finishes launching, then runs the main loop until the application terminates. As the Finder would,
		/// each argument given to the program is first handed to the delegate as a file to open.
		/// </summary>
		public void Run ()
		{
			if (mainThread == null)
				Init ();
			if (!launched) {
				launched = true;
				foreach (var filename in Environment.GetCommandLineArgs ().Skip (1))
					Delegate?.OpenFile (this, filename);
				Delegate?.DidFinishLaunching (NSNotification.FromName ("NSApplicationDidFinishLaunchingNotification", this));
			}
			StartCommandReader ();
			RunLoop (() => Terminated);
		}

		/// <summary>Runs the main loop with the window in front until StopModal or AbortModal.</summary>
		public nint RunModalForWindow (NSWindow theWindow)
		{
			var session = new ModalSession { Window = theWindow };
			modalSessions.Push (session);
			try {
				theWindow.MakeKeyAndOrderFront (this);
				RunLoop (() => session.Stopped || Terminated);
			} finally {
				modalSessions.Pop ();
			}
			return session.Stopped ? session.Code : (nint)(long)NSModalResponse.Abort;
		}

		public void StopModal ()
		{
			StopModalWithCode ((nint)(long)NSModalResponse.Stop);
		}

		public void StopModalWithCode (nint returnCode)
		{
			if (modalSessions.Count == 0)
				return;
			var session = modalSessions.Peek ();
			session.Stopped = true;
			session.Code = returnCode;
			PostToMainThread (() => { });
		}

		public void AbortModal ()
		{
			StopModalWithCode ((nint)(long)NSModalResponse.Abort);
		}

		/// <summary>Tells the delegate, then ends every running loop; Run returns and the program ends.</summary>
		public void Terminate (NSObject sender)
		{
			if (Terminated)
				return;
			Delegate?.WillTerminate (NSNotification.FromName ("NSApplicationWillTerminateNotification", this));
			Terminated = true;
			PostToMainThread (() => { });
		}

		internal void PostToMainThread (Action action)
		{
			queue.Add (action);
		}

		/// <summary>Runs at once on the main thread (or when no loop has started); from another thread, waits for the loop to run it.</summary>
		internal void RunOnMainThread (Action action)
		{
			if (mainThread == null || Thread.CurrentThread == mainThread) {
				action ();
				return;
			}
			Exception error = null;
			using (var done = new ManualResetEventSlim ()) {
				PostToMainThread (() => {
					try {
						action ();
					} catch (Exception e) {
						error = e;
					} finally {
						done.Set ();
					}
				});
				done.Wait ();
			}
			if (error != null)
				throw error;
		}

		/// <summary>Posted work comes first; when there is none, the next command line is run; the end of input terminates.</summary>
		void RunLoop (Func<bool> done)
		{
			while (!done ()) {
				if (queue.TryTake (out var work)) {
					work ();
					continue;
				}
				if (TryRunCommand ())
					continue;
				queue.Take () ();
			}
		}
	}
}
