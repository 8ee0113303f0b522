/*
 * Declares a builder contract that extends IConstraintFactory with one method returning
 * ThemedButton2, plus a mutable integer X/Y pair.
 */
using System;

namespace SerialDecodingViews
{
    public interface IConstraintBuilder : IConstraintFactory
    {
        /// <summary>
        /// Only title is required; every other parameter has a default, so callers name just the
        /// options they change.
        /// </summary>
        ThemedButton2 BuildConstraint(string title, string identifier = null, Func<string, string> titleFormatter = null, Func<string, string> toolTipFormatter = null, bool isEnabled = true, bool firstOption = false, bool secondOption = false, bool thirdOption = false, bool fourthOption = false, bool fifthOption = false, bool sixthOption = false, Func<int, string, string> indexedFormatter = null, int width = -1, int height = -1, int tag = 0);
    }

    internal struct Coordinates
    {
        public int X;
        public int Y;
    }
}
