/*
 * Layout margins, control height, spacing and an item limit, each read once from ConstantTable.a
 * and cast to nfloat where AppKit geometry needs it.
 */
using System;

namespace SerialDecodingViews
{
    public static class LayoutMetrics
    {
        public static nfloat PrimaryMargin = (nfloat)ConstantTable.a(55);
        public static nfloat SecondaryMargin = (nfloat)ConstantTable.a(67);
        public static nfloat ControlHeight = (nfloat)ConstantTable.a(9);
        public static nfloat ControlSpacing = (nfloat)ConstantTable.a(133);
        public static int MaxItems = ConstantTable.a(20);
    }
}
