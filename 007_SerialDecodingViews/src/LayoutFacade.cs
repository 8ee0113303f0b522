using System;

using AppKit;

namespace SerialDecodingViews
{
    public class LayoutFacade
    {
        /// <summary>
        /// Set once in the constructor and used by both methods, so text formatting and constraint
        /// creation go through the same builder.
        /// </summary>
        private IConstraintBuilder builder;

        public LayoutFacade(BindingMode mode, int spacing = 0)
        {
            // The builder takes spacing before mode, the reverse of this constructor's parameter
            // order.
            builder = new CellFactory(spacing, mode);
        }

        internal ThemedButton2 FormatText(string label, string tooltip = null, Func<string, string> labelFormatter = null, Func<string, string> tooltipFormatter = null, bool visible = true, bool bold = false, bool italic = false, bool underline = false, bool wrap = false, bool selectable = false, bool editable = false, Func<int, string, string> indexFormatter = null, int minWidth = -1, int maxWidth = -1, int tag = 0)
        {
            // Passes every argument through unchanged, including the -1 width defaults, so the
            // builder decides what those values mean.
            return builder.BuildConstraint(label, tooltip, labelFormatter, tooltipFormatter, visible, bold, italic, underline, wrap, selectable, editable, indexFormatter, minWidth, maxWidth, tag);
        }

        internal NSLayoutConstraint[] BuildConstraints(NSView scope, NSView[] views)
        {
            // Hands scope and views straight to the builder and returns its array as is.
            return builder.CreateConstraints(scope, views);
        }
    }
}
