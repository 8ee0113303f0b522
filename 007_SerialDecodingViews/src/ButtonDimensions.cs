/*
 * Holds button and icon sizes for the views. The int fields copy shared Dimensions values, and the
 * Size and CGSize fields are built from ConstantTable lookups, all once, when the class is first
 * used.
 */
using Velbebex.Common.Types.Drawing;
using CoreGraphics;
using Velbebex.Services.Definitions;
using AppKit;

namespace SerialDecodingViews
{
    public static class ButtonDimensions
    {
        #region Public Static Readonly Properties

        public static int TallButtonHeight = Dimensions.TallButtonHeight;
        public static int LightBoxButtonWidth = Dimensions.LightBoxButtonWidth;
        public static int LightBoxButtonHeight = Dimensions.LightBoxButtonHeight;
        /// <summary>
        /// Size is built from ConstantTable.a integer lookups, while the CGSize fields below use
        /// ConstantTable.c.
        /// </summary>
        public static readonly Size DefaultImageSize = new Size(ConstantTable.a(73), ConstantTable.a(24));
        public static int InfoButtonWidth = Dimensions.InfoButtonWidth;
        public static int InfoButtonHeight = Dimensions.InfoButtonHeight;
        public static readonly CGSize TallButtonSize = new CGSize(ConstantTable.c(23), ConstantTable.c(24));
        public static readonly CGSize LargeIconSize = new CGSize(ConstantTable.c(17), ConstantTable.c(17));
        #endregion
    }
}
