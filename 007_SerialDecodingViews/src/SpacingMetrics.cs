/*
 * Insets, caption size, line count and column offsets for layout, each read once from
 * ConstantTable.a when the class is first used.
 */
using System;

namespace SerialDecodingViews
{
    public static class SpacingMetrics
    {
        public static nfloat LeadingInset = (nfloat)ConstantTable.a(10);
        public static nfloat TrailingInset = (nfloat)ConstantTable.a(14);
        public static nfloat TopInset = (nfloat)ConstantTable.a(19);
        public static nfloat BottomInset = (nfloat)ConstantTable.a(14);
        public static int LineCount = ConstantTable.a(11);
        public static nfloat CaptionWidth = (nfloat)ConstantTable.a(13);
        public static nfloat CaptionHeight = (nfloat)ConstantTable.a(13);
        public static int BaseUnit = ConstantTable.a(8);
        /// <summary>
        /// BaseUnit is declared above, and static initialisers run in text order, so it is already
        /// set here. All four column offsets use the same sum.
        /// </summary>
        public static nfloat Column1Offset = (nfloat)(ConstantTable.a(13) + BaseUnit);
        public static nfloat Column2Offset = (nfloat)(ConstantTable.a(13) + BaseUnit);
        public static nfloat Column3Offset = (nfloat)(ConstantTable.a(13) + BaseUnit);
        public static nfloat Column4Offset = (nfloat)(ConstantTable.a(13) + BaseUnit);
    }
}
