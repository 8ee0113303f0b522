/*
 * Extension methods that bind a Cocoa widget property (text, title, image or tooltip) to a
 * localized resource. Each widget-specific overload passes a lambda selecting the target property
 * to one of the general NSObject overloads at the end. Those overloads resolve the Localizer
 * registered as "Localizer" from VelbebexIoC.Default and delegate to it. Image overloads add a
 * setup function that decodes the resource value as bytes into an NSImage. Menu and menu item
 * overloads return the widget itself instead of the IDisposable.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using AppKit;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace Velbebex.MVVM.Cocoa
{
    public static class CocoaLocalisationExtensions
    {
        #region NSTextField Extensions
        /// <summary>
        /// Binds StringValue to the resource at path, passing the value through unchanged; the
        /// returned IDisposable is the one the Localizer produces.
        /// </summary>
        public static IDisposable Localize(this NSTextField field, string path)
        {
            return Localize(field, () => field.StringValue, path);
        }

        /// <summary>
        /// The view model and parameter expressions go to the Localizer together with the path;
        /// StringValue is the target property.
        /// </summary>
        public static IDisposable Localize(this NSTextField field, string path, ViewModelBase context, params Expression<Func<object>>[] formatParameters)
        {
            return Localize(field, () => field.StringValue, path, context, formatParameters);
        }
        #endregion

        #region NSImageView Extensions
        public static IDisposable Localize(this NSImageView imageview, string path)
        {
            // The setup lambda casts the resource value to byte[] and decodes it through a
            // MemoryStream with NSImage.FromStream before it reaches Image.
            return Localize(imageview, () => imageview.Image, o => NSImage.FromStream(new MemoryStream(o as byte[])), path);
        }

        /// <summary>
        /// Unlike the text field overload, funcProp is not a params array, so callers must build
        /// the array themselves.
        /// </summary>
        public static IDisposable Localize(this NSImageView imageview, string path, ViewModelBase context, Expression<Func<object>>[] funcProp)
        {
            return Localize(imageview, () => imageview.Image, o => NSImage.FromStream(new MemoryStream(o as byte[])), path, context, funcProp);
        }
        #endregion

        #region NSButton Extensions
        public static IDisposable Localize(this NSButton button, string path)
        {
            return Localize(button, () => button.Title, path);
        }

        public static IDisposable Localize(this NSButton button, string path, ViewModelBase context, Expression<Func<object>>[] formatParameters)
        {
            return Localize(button, () => button.Title, path, context, formatParameters);
        }

        public static IDisposable LocalizeImage(this NSButton button, string path)
        {
            return Localize(button, () => button.Image, o => NSImage.FromStream(new MemoryStream(o as byte[])), path);
        }

        /// <summary>
        /// After decoding, the image's Size is set to width by height; for example 16 and 16 become
        /// a CGSize of 16.0 by 16.0.
        /// </summary>
        public static IDisposable LocalizeImage(this NSButton button, string path, int width, int height)
        {
            return Localize(button, () => button.Image, o =>
            {
                NSImage img = NSImage.FromStream(new MemoryStream(o as byte[]));
                img.Size = new CoreGraphics.CGSize((float)width, (float)height);

                return img;
            }, path);
        }
        #endregion

        #region NSMenuItem Extensions
        /// <summary>
        /// The IDisposable from Localize is discarded and the item returned so calls can be chained
        /// while building menus; the caller gets no handle for ending the binding.
        /// </summary>
        public static NSMenuItem Localize(this NSMenuItem menuItem, string path)
        {
            Localize(menuItem, () => menuItem.Title, path);
            return menuItem;
        }

        public static NSMenuItem Localize(this NSMenuItem menuItem, string path, ViewModelBase context, Expression<Func<object>>[] formatParameters)
        {
            Localize(menuItem, () => menuItem.Title, path, context, formatParameters);
            return menuItem;
        }
        #endregion

        #region NSMenu Extensions
        /// <summary>
        /// Like the menu item overloads, this targets Title and returns the menu for chaining.
        /// </summary>
        public static NSMenu Localize(this NSMenu menu, string path)
        {
            Localize(menu, () => menu.Title, path);
            return menu;
        }

        public static NSMenu Localize(this NSMenu menu, string path, ViewModelBase context, Expression<Func<object>>[] formatParameters)
        {
            Localize(menu, () => menu.Title, path, context, formatParameters);
            return menu;
        }
        #endregion

        #region NSView Extensions
        /// <summary>
        /// ToolTip is declared on NSView, so this applies to any view subclass.
        /// </summary>
        public static IDisposable LocalizeTooltip(this NSView view, string path)
        {
            return Localize(view, () => view.ToolTip, path);
        }

        public static IDisposable LocalizeTooltip(this NSView view, string path, ViewModelBase context, Expression<Func<object>>[] formatParameters)
        {
            return Localize(view, () => view.ToolTip, path, context, formatParameters);
        }
        #endregion

        /// <summary>
        /// Each general overload resolves the Localizer on every call without caching it, so the
        /// "Localizer" registration must exist before any widget is localized. The identity
        /// function v =&gt; v leaves the resource value as it is.
        /// </summary>
        public static IDisposable Localize(this NSObject widgetObject, Expression<Func<object>> widgetObjectProperty, string path)
        {
            return VelbebexIoC.Default.Resolve<Localizer>("Localizer").Localize(widgetObject, widgetObjectProperty, path, v => v);
        }

        /// <summary>
        /// formatFunc is wrapped so the resource value is cast to string first; a value that is not
        /// a string reaches formatFunc as null.
        /// </summary>
        public static IDisposable Localize(this NSObject widgetObject, Expression<Func<object>> widgetObjectProperty, string path, Func<string, string> formatFunc)
        {
            return VelbebexIoC.Default.Resolve<Localizer>("Localizer").Localize(widgetObject, widgetObjectProperty, path, o => formatFunc(o as string));
        }

        /// <summary>
        /// setup receives the raw resource value, and its result is what gets applied; the image
        /// overloads above route through here.
        /// </summary>
        public static IDisposable Localize(this NSObject widgetObject, Expression<Func<object>> widgetObjectProperty, Func<object, object> setup, string path)
        {
            return VelbebexIoC.Default.Resolve<Localizer>("Localizer").Localize(widgetObject, widgetObjectProperty, path, setup);
        }

        public static IDisposable Localize(this NSObject widgetObject, Expression<Func<object>> widgetObjectProperty, string path, ViewModelBase context, params Expression<Func<object>>[] formatParameters)
        {
            return VelbebexIoC.Default.Resolve<Localizer>("Localizer").Localize(widgetObject, widgetObjectProperty, path, context, formatParameters);
        }

        public static IDisposable Localize(this NSObject widgetObject, Expression<Func<object>> widgetObjectProperty, Func<object, object> setup, string path, ViewModelBase context, Expression<Func<object>>[] formatParameters)
        {
            return VelbebexIoC.Default.Resolve<Localizer>("Localizer").Localize(widgetObject, widgetObjectProperty, setup, path, context, formatParameters);
        }

        /// <summary>
        /// No resource path is taken here; the Localizer receives convertFunc, which turns an
        /// object array into the string, together with the context and parameter expressions.
        /// </summary>
        public static IDisposable Localize(this NSObject widgetObject, Expression<Func<object>> widgetObjectProperty, ViewModelBase context, Expression<Func<object>>[] formatParameters, Func<object[], string> convertFunc)
        {
            return VelbebexIoC.Default.Resolve<Localizer>("Localizer").Localize(widgetObject, widgetObjectProperty, context, formatParameters, convertFunc);
        }
    }
}
