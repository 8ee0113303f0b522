/*
 * Maps the application's Cursors enum to AppKit cursors and manages the AppKit cursor stack.
 * ApplyCursor keeps a base cursor and changes the stack only when no mouse button is held and no
 * special cursor is active. PushCursor puts a temporary cursor on top, and PopCursor removes it
 * and restores the base cursor if it is no longer showing. CustomCursors loads PNG resources into
 * a shared dictionary on first use and builds a new NSCursor with its own hot spot on each
 * property read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppKit;
using Velbebex.Interfaces.Drawing;

namespace SerialDecodingViews
{
	static class CursorManager
	{

		#region Private Static Fields

		/// <summary>
		/// Base cursor last chosen by ApplyCursor; PopCursor pushes it again when it is not the
		/// current cursor.
		/// </summary>
		private static NSCursor _dragAndDropCursor;
        /// <summary>
        /// Non-null while a cursor from PushCursor is on top; during that time ApplyCursor records
        /// the base cursor without touching the stack.
        /// </summary>
        private static NSCursor _specialCursor;
        #endregion

        #region Public Static Methods

        /// <summary>
        /// Several enum values fall back to the arrow cursor. Custom ones come from CustomCursors,
        /// which returns a new NSCursor on every read, so the same enum value gives a different
        /// instance on each call.
        /// </summary>
        public static NSCursor GetCursor(Cursors cursor)
        {
			NSCursor raw;

			switch (cursor)
			{
				case Cursors.Normal:
				case Cursors.DefaultNormal:
					raw = NSCursor.ArrowCursor;
					break;

				case Cursors.Wait:
                    raw = GarraRio.Cocoa.Helpers.Cursors.CustomCursors.WaitCursor;
                    break;

				case Cursors.CrossHairs:
                    raw = NSCursor.CrosshairCursor;
                    break;

				case Cursors.DragAndDrop:
                    raw = NSCursor.OpenHandCursor;
                    break;

				case Cursors.SizeAll:
                    raw = NSCursor.ArrowCursor;
                    break;

                case Cursors.SizeNS:
                    raw = NSCursor.ResizeUpDownCursor;
                    break;

                case Cursors.SizeWE:
                    raw = NSCursor.ResizeLeftRightCursor;
                    break;

				case Cursors.SizeNESW:
                    raw = NSCursor.ArrowCursor;
                    break;

				case Cursors.Windowed:
					raw = NSCursor.ClosedHandCursor;
					break;

                case Cursors.Pan:
                    raw = NSCursor.PointingHandCursor;
                    break;

                case Cursors.Zoom:
                    raw = NSCursor.ArrowCursor;
					break;

                case Cursors.MoveAndMeasure:
                    raw = NSCursor.ArrowCursor;
                    break;

                case Cursors.IBeam:
                    raw = NSCursor.IBeamCursor;
                    break;

                case Cursors.Drag:
                    // Drag uses the same wait image as Wait.
                    raw = GarraRio.Cocoa.Helpers.Cursors.CustomCursors.WaitCursor;
                    break;

				case Cursors.CanDrop:
                    raw = GarraRio.Cocoa.Helpers.Cursors.CustomCursors.SizeAllCursor;
                    break;

				case Cursors.CannotDrop:
                    raw = GarraRio.Cocoa.Helpers.Cursors.CustomCursors.SizeNwseCursor;
                    break;
				
                case Cursors.Panning:
                    raw = GarraRio.Cocoa.Helpers.Cursors.CustomCursors.SizeNeswCursor;
                    break;

				case Cursors.MovingAndMeasuring:
                    raw = GarraRio.Cocoa.Helpers.Cursors.CustomCursors.SizeWeCursor;
                    break;
				
                // Any value not listed above gets the arrow cursor.
                default:
                    raw = NSCursor.ArrowCursor;
                    break;
            }

			return raw;
        }

        public static void ApplyCursor(Velbebex.Interfaces.Drawing.Cursors cursor)
        {
            // CurrentPressedMouseButtons is a bit mask, so any nonzero value means a button is
            // held and the cursor is left as it is.
            if (!object.Equals(NSEvent.CurrentPressedMouseButtons, (nuint)0))
            {
                return;
            }

            //Convert cursor to NSCursor
            var newNsCursor = GetCursor(cursor);

            // The base cursor is always recorded below, but the stack is changed only when the
            // resolved cursor differs from it and no special cursor is on top.
            var cursorChanged = _dragAndDropCursor != newNsCursor;
            if (_specialCursor != null)
            {
                cursorChanged = false;
            }

            _dragAndDropCursor = newNsCursor;

            if (cursorChanged)
            {
                // Pop removes the top of the AppKit cursor stack before the new cursor is pushed,
                // so repeated changes replace the top entry instead of growing the stack.
                _dragAndDropCursor?.Pop();
                _dragAndDropCursor.Push();
            }
        }

        /// <summary>
        /// Only the latest pushed cursor is remembered, and PopCursor pops once per call.
        /// </summary>
        public static void PushCursor(Velbebex.Interfaces.Drawing.Cursors cursor)
        {
            _specialCursor = GetCursor(cursor);
            _specialCursor.Push();
        }

        public static void PopCursor()
        {
            if (_specialCursor != null)
            {
                _specialCursor.Pop();
            }

            // Pushes the base cursor again only when it is not already current after the pop.
            // Clearing the special cursor afterwards lets ApplyCursor change the stack again.
            if (NSCursor.CurrentCursor != _dragAndDropCursor)
            { 
                _dragAndDropCursor?.Push();
            }

            _specialCursor = null;
        }
		#endregion
	}
}

namespace GarraRio.Cocoa.Helpers.Cursors
{
    /// <summary>
    /// Loads cursor images once and builds cursors from them on demand.
    /// </summary>
    internal sealed class CustomCursors
    {
        #region Private Constants

        private const string WaitCursorResourceId = "WaitCursor";
        private const string SizeAllCursorResourceId = "SizeAll";
        private const string SizeNwseCursorResourceId = "SizeNWSE";
        private const string SizeNeswCursorResourceId = "SizeNESW";
        private const string SizeWeCursorResourceId = "SizeWE";
        private const string SizeNsCursorResourceId = "SizeNS";

        #endregion

        #region Private Static Fields

        /// <summary>
        /// Null until the first property read, when StoreCursors fills it with one image per
        /// resource id.
        /// </summary>
        private static Dictionary<string, NSImage> _cursors;

        #endregion

        #region Private Static Methods

        /// <summary>
        /// Every image must exist as an embedded resource named
        /// GarraRio.Cocoa.Helpers.Cursors.&lt;id&gt;.png, or loading throws for the whole set.
        /// </summary>
        private static void StoreCursors()
        {
            var filenames = new string[]
            {
				WaitCursorResourceId,
				SizeAllCursorResourceId,
				SizeNwseCursorResourceId,
				SizeNeswCursorResourceId,
				SizeWeCursorResourceId,
				SizeNsCursorResourceId
            };

            _cursors = new Dictionary<string, NSImage>();

            foreach (string cursorFile in filenames)
            {
                // For the id SizeWE, the resource looked up is
                // GarraRio.Cocoa.Helpers.Cursors.SizeWE.png.
                Stream stream = typeof(CustomCursors).Assembly.GetManifestResourceStream("GarraRio.Cocoa.Helpers.Cursors." + cursorFile + ".png");
                if (stream == null)
                {
                    throw new ApplicationException("Undefined cursor");
                }
                NSImage image = NSImage.FromStream(stream);
                _cursors[cursorFile] = image;
            }
        }

        #endregion

        #region Public Static Properties

        /// <summary>
        /// Each property loads the images on first use, then wraps the stored image in a new
        /// NSCursor whose hot spot comes from ConstantTable.d lookups.
        /// </summary>
        public static NSCursor WaitCursor
        {
            get
            {
                if (_cursors == null)
                {
                    StoreCursors();
                }
                return new NSCursor(_cursors[WaitCursorResourceId], new CoreGraphics.CGPoint(SerialDecodingViews.ConstantTable.d(13), SerialDecodingViews.ConstantTable.d(9)));
            }
        }

        public static NSCursor SizeAllCursor
        {
            get
            {
                if (_cursors == null)
                {
                    StoreCursors();
                }
                return new NSCursor(_cursors[SizeAllCursorResourceId], new CoreGraphics.CGPoint(SerialDecodingViews.ConstantTable.d(14), SerialDecodingViews.ConstantTable.d(15)));
            }
        }

        public static NSCursor SizeNwseCursor
        {
            get
            {
                if (_cursors == null)
                {
                    StoreCursors();
                }
                return new NSCursor(_cursors[SizeNwseCursorResourceId], new CoreGraphics.CGPoint(SerialDecodingViews.ConstantTable.d(16), SerialDecodingViews.ConstantTable.d(17)));
            }
        }

        public static NSCursor SizeNeswCursor
        {
            get
            {
                if (_cursors == null)
                {
                    StoreCursors();
                }
                return new NSCursor(_cursors[SizeNeswCursorResourceId], new CoreGraphics.CGPoint(SerialDecodingViews.ConstantTable.d(16), SerialDecodingViews.ConstantTable.d(9)));
            }
        }

        public static NSCursor SizeWeCursor
        {
            get
            {
                if (_cursors == null)
                {
                    StoreCursors();
                }
                return new NSCursor(_cursors[SizeWeCursorResourceId], new CoreGraphics.CGPoint(SerialDecodingViews.ConstantTable.d(9), SerialDecodingViews.ConstantTable.d(18)));
            }
        }

        public static NSCursor SizeNsCursor
        {
            get
            {
                if (_cursors == null)
                {
                    StoreCursors();
                }
                return new NSCursor(_cursors[SizeNsCursorResourceId], new CoreGraphics.CGPoint(SerialDecodingViews.ConstantTable.d(18), SerialDecodingViews.ConstantTable.d(9)));
            }
        }

        #endregion
    }
}
