/*
 * Copies up-down group sizes and scaling factors from UpDownGroupDimensions into static fields
 * when the class is first used. The heights and the normal width are cast to nfloat for AppKit,
 * the scaling factors stay float, and the button width and image size stay int.
 */
using System;
using AppKit;
using Velbebex.Services.Definitions;

namespace SerialDecodingViews
{
    public static class UpDownGroupMetrics
    {
        public static nfloat SmallHeight = (nfloat)UpDownGroupDimensions.SmallHeight;
        public static nfloat NormalHeight = (nfloat)UpDownGroupDimensions.NormalHeight;
        public static nfloat NormalWidth = (nfloat)UpDownGroupDimensions.NormalWidth;
        public static int SmallImageHeightAndWidth = UpDownGroupDimensions.SmallImageHeightAndWidth;
        public static float SingleWidthScaling = UpDownGroupDimensions.SingleWidthScaling;
        public static float DoubleWidthScaling = UpDownGroupDimensions.DoubleWidthScaling;
        public static int ButtonWidth = UpDownGroupDimensions.ButtonWidth;
    }
}
