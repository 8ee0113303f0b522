/*
 * Defines AppKit view pieces for plot cells: two ThemedButton2 subclasses that override
 * CreateOutlinePath to trace a cell border, a factory that hands out the squared variant and
 * builds grid layout constraints, an integer point struct, and a preconfigured label text field.
 * Both outline methods compute twelve points from the graph bounds, four corners plus an inset
 * point on each edge next to each corner. They then walk the border from the top-left vertical
 * inset point to top-right, bottom-right and bottom-left. At each corner they choose between a
 * Bezier rounding and a square turn, based on flags inherited from ThemedButton2. CellFactory
 * keeps the relayer value and binding mode given at construction and forwards them unchanged to
 * GridConstraintFactory whenever constraints are requested.
 */
using AppKit;
using CoreGraphics;
using Velbebex.Services.Themes;
using System;

namespace SerialDecodingViews
{
    /// <summary>
    /// Plain pair of integer grid coordinates; the constructor only assigns both fields.
    /// </summary>
    public struct GridPoint
    {
        public int X;

        public int Y;

        public GridPoint(int x, int y)
        {
            this.X = x;
            this.Y = y;
        }
    }

    /// <summary>
    /// Outline variant whose two top corners are rounded or left open together, depending on
    /// isCompact, and whose two bottom corners follow isShadowed.
    /// </summary>
    public class RoundedOutlineCell : ThemedButton2
    {
        /// <summary>
        /// Forwards its arguments to ThemedButton2, fixing rightMinMax, rightMax, leftRight and
        /// left to false, customProcess to null and the final base argument to 0.
        /// </summary>
        public RoundedOutlineCell(
          string name,
          string status_bar_name = null,
          Func<string, string> transform_x = null,
          Func<string, string> transform_y = null,
          bool needs2X = true,
          bool needsY = false,
          bool multichannel = false,
          int defaultXPoints = -1,
          int defaultYPoints = -1)
          : base(name, status_bar_name, transform_x, transform_y, needs2X, needsY, multichannel, false, false, false, false, null, defaultXPoints, defaultYPoints, 0)
        {
        }

        protected override NSBezierPath CreateOutlinePath(CGRect graph_bounds)
        {
            // FromRect only supplies a path object; RemoveAllPoints below clears the rectangle, so
            // only the segments appended afterwards remain.
            NSBezierPath nsBezierPath1 = NSBezierPath.FromRect(graph_bounds);
            CGPoint topLeft = new CGPoint(graph_bounds.Left, graph_bounds.Top);
            // Vertical corner points are offset by verticalCornerInset and horizontal ones by
            // horizontalCornerInset. For bounds (0,0,100,40), verticalCornerInset 4 and horizontalCornerInset 6:
            // topLeftVertical is (0,4), topLeftHorizontal is (6,0) and bottomRightVertical is
            // (100,36).
            CGPoint topLeftVertical = new CGPoint(topLeft.X, topLeft.Y + (nfloat)this.verticalCornerInset);
            CGPoint topLeftHorizontal = new CGPoint(topLeft.X + (nfloat)this.horizontalCornerInset, topLeft.Y);
            CGPoint topRight = new CGPoint(graph_bounds.Right, graph_bounds.Top);
            CGPoint topRightVertical = new CGPoint(topRight.X, topRight.Y + (nfloat)this.verticalCornerInset);
            CGPoint topRightHorizontal = new CGPoint(topRight.X - (nfloat)this.horizontalCornerInset, topRight.Y);
            CGPoint bottomLeft = new CGPoint(graph_bounds.Left, graph_bounds.Bottom);
            CGPoint bottomLeftHorizontal = new CGPoint(bottomLeft.X + (nfloat)this.horizontalCornerInset, bottomLeft.Y);
            CGPoint bottomLeftVertical = new CGPoint(bottomLeft.X, bottomLeft.Y - (nfloat)this.verticalCornerInset);
            CGPoint bottomRight = new CGPoint(graph_bounds.Right, graph_bounds.Bottom);
            CGPoint bottomRightHorizontal = new CGPoint(bottomRight.X - (nfloat)this.horizontalCornerInset, bottomRight.Y);
            CGPoint bottomRightVertical = new CGPoint(bottomRight.X, bottomRight.Y - (nfloat)this.verticalCornerInset);
            nsBezierPath1.LineWidth = new nfloat(1);
            nsBezierPath1.LineJoinStyle = NSLineJoinStyle.Round;
            nsBezierPath1.LineCapStyle = NSLineCapStyle.Square;
            nsBezierPath1.RemoveAllPoints();
            // Appending a single point to the emptied path starts the subpath at topLeftVertical,
            // which the compact branch later returns to.
            nsBezierPath1.Append(new CGPoint[] { topLeftVertical });
            if (this.isCompact)
            {
                // CurveTo takes the end point first, then two control points; ending at
                // topLeftHorizontal with controls topLeftVertical and topLeft bends the line
                // around the corner instead of reaching it.
                nsBezierPath1.CurveTo(topLeftHorizontal, topLeftVertical, topLeft);
                nsBezierPath1.LineTo(topRightHorizontal);
                nsBezierPath1.CurveTo(topRightVertical, topRightHorizontal, topRight);
            }
            else
            {
                // Without isCompact a new subpath begins at topRight, so no segment is drawn along
                // the top edge and the outline continues down the right side from here.
                nsBezierPath1.MoveTo(topRight);
                nsBezierPath1.LineTo(topRightVertical);
            }
            nsBezierPath1.LineTo(bottomRightVertical);
            // Shadowed cells get a rounded bottom-right corner; otherwise the path goes to the
            // exact corner and back out along the bottom edge, giving a square turn.
            if (this.isShadowed)
                nsBezierPath1.CurveTo(bottomRightHorizontal, bottomRightVertical, bottomRight);
            else
            {
                nsBezierPath1.LineTo(bottomRight);
                nsBezierPath1.LineTo(bottomRightHorizontal);
            }
            nsBezierPath1.LineTo(bottomLeftHorizontal);
            if (this.isShadowed)
                nsBezierPath1.CurveTo(bottomLeftVertical, bottomLeftHorizontal, bottomLeft);
            else
            {
                nsBezierPath1.LineTo(bottomLeft);
                nsBezierPath1.LineTo(bottomLeftVertical);
            }
            // Compact outlines end at their starting point topLeftVertical, others at the bare
            // topLeft corner; ClosePath is never called, so the last segment is an ordinary line.
            if (this.isCompact)
                nsBezierPath1.LineTo(topLeftVertical);
            else
                nsBezierPath1.LineTo(topLeft);
            return nsBezierPath1;
        }
    }

    /// <summary>
    /// Outline variant where each corner has its own rounding rule, built from isCompact,
    /// isImageFirst, isScalable, isShadowed, isRounded and isMultiline.
    /// </summary>
    public class SquaredOutlineCell : ThemedButton2
    {
        public SquaredOutlineCell(
          string name,
          string status_bar_name = null,
          Func<string, string> transform_x = null,
          Func<string, string> transform_y = null,
          bool needs2X = true,
          bool needsY = false,
          bool multichannel = false,
          bool rightMinMax = false,
          bool rightMax = false,
          bool leftRight = false,
          bool left = false,
          Func<int, string, string> customProcess = null,
          int defaultXPoints = -1,
          int defaultYPoints = -1,
          int expandDataBoundNum = 0)
          : base(name, status_bar_name, transform_x, transform_y, needs2X, needsY, multichannel, rightMinMax, rightMax, leftRight, left, customProcess, defaultXPoints, defaultYPoints, 0)
        {
        }

        protected override NSBezierPath CreateOutlinePath(CGRect graph_bounds)
        {
            NSBezierPath nsBezierPath1 = NSBezierPath.FromRect(graph_bounds);
            CGPoint topLeft = new CGPoint(graph_bounds.Left, graph_bounds.Top);
            CGPoint topLeftVertical = new CGPoint(topLeft.X, topLeft.Y + (nfloat)this.verticalCornerInset);
            CGPoint topLeftHorizontal = new CGPoint(topLeft.X + (nfloat)this.horizontalCornerInset, topLeft.Y);
            CGPoint topRight = new CGPoint(graph_bounds.Right, graph_bounds.Top);
            CGPoint topRightVertical = new CGPoint(topRight.X, topRight.Y + (nfloat)this.verticalCornerInset);
            CGPoint topRightHorizontal = new CGPoint(topRight.X - (nfloat)this.horizontalCornerInset, topRight.Y);
            CGPoint bottomLeft = new CGPoint(graph_bounds.Left, graph_bounds.Bottom);
            CGPoint bottomLeftHorizontal = new CGPoint(bottomLeft.X + (nfloat)this.horizontalCornerInset, bottomLeft.Y);
            CGPoint bottomLeftVertical = new CGPoint(bottomLeft.X, bottomLeft.Y - (nfloat)this.verticalCornerInset);
            CGPoint bottomRight = new CGPoint(graph_bounds.Right, graph_bounds.Bottom);
            CGPoint bottomRightHorizontal = new CGPoint(bottomRight.X - (nfloat)this.horizontalCornerInset, bottomRight.Y);
            CGPoint bottomRightVertical = new CGPoint(bottomRight.X, bottomRight.Y - (nfloat)this.verticalCornerInset);
            nsBezierPath1.LineWidth = new nfloat(1);
            nsBezierPath1.LineJoinStyle = NSLineJoinStyle.Round;
            nsBezierPath1.LineCapStyle = NSLineCapStyle.Square;
            nsBezierPath1.RemoveAllPoints();
            nsBezierPath1.Append(new CGPoint[] { topLeftVertical });
            // && binds tighter than ||, so this reads isCompact || (isImageFirst && isScalable);
            // with isImageFirst true, isScalable false and isCompact false, the square branch
            // through topLeft runs.
            if (this.isCompact || this.isImageFirst && this.isScalable)
                nsBezierPath1.CurveTo(topLeftHorizontal, topLeftVertical, topLeft);
            else
            {
                nsBezierPath1.LineTo(topLeft);
                nsBezierPath1.LineTo(topLeftHorizontal);
            }
            nsBezierPath1.LineTo(topRightHorizontal);
            // The top-right corner is rounded only for image-first cells that are also shadowed or
            // rounded.
            if (this.isImageFirst && (this.isShadowed || this.isRounded))
                nsBezierPath1.CurveTo(topRightVertical, topRightHorizontal, topRight);
            else
            {
                nsBezierPath1.LineTo(topRight);
                nsBezierPath1.LineTo(topRightVertical);
            }
            nsBezierPath1.LineTo(bottomRightVertical);
            // Again && groups first: the corner is rounded when shadowed, or when both multiline
            // and rounded.
            if (this.isShadowed || this.isMultiline && this.isRounded)
                nsBezierPath1.CurveTo(bottomRightHorizontal, bottomRightVertical, bottomRight);
            else
            {
                nsBezierPath1.LineTo(bottomRight);
                // Single-line cells stop at bottomRight here and below run straight to bottomLeft,
                // so the bottom edge is one line without inset points. With all flags false the
                // path visits topLeftVertical, topLeft, topLeftHorizontal, topRightHorizontal,
                // topRight, topRightVertical, bottomRightVertical, bottomRight, bottomLeft and
                // topLeftVertical.
                if (this.isMultiline)
                    nsBezierPath1.LineTo(bottomRightHorizontal);
            }
            if (this.isMultiline)
            {
                nsBezierPath1.LineTo(bottomLeftHorizontal);
                if (this.isCompact || this.isScalable)
                    nsBezierPath1.CurveTo(bottomLeftVertical, bottomLeftHorizontal, bottomLeft);
                else
                    nsBezierPath1.LineTo(bottomLeft);
            }
            else
                nsBezierPath1.LineTo(bottomLeft);
            // Every branch ends here, so the outline always meets its start point without
            // ClosePath.
            nsBezierPath1.LineTo(topLeftVertical);
            return nsBezierPath1;
        }
    }

    /// <summary>
    /// Builds SquaredOutlineCell buttons and supplies grid layout constraints, using the relayer
    /// settings fixed at construction.
    /// </summary>
    public class CellFactory : IConstraintBuilder, IConstraintFactory
    {
        /// <summary>
        /// Set only in the constructor and passed with relayerType to GridConstraintFactory on
        /// every CreateConstraints call.
        /// </summary>
        private int relayerValue;
        private BindingMode relayerType;

        public CellFactory(
          int relayerValue = 0,
          BindingMode relayerType = BindingMode.Equal)
        {
            this.relayerValue = relayerValue;
            this.relayerType = relayerType;
        }

        /// <summary>
        /// Returns a new SquaredOutlineCell on each call, forwarding every argument in order, typed
        /// as the base ThemedButton2.
        /// </summary>
        public ThemedButton2 BuildConstraint(
          string name,
          string statusBarName = null,
          Func<string, string> transformX = null,
          Func<string, string> transformY = null,
          bool needs2X = true,
          bool needsY = false,
          bool multichannel = false,
          bool rightMinMax = false,
          bool rightMax = false,
          bool leftRight = false,
          bool left = false,
          Func<int, string, string> customProcess = null,
          int defaultXPoints = -1,
          int defaultYPoints = -1,
          int expandDataBoundNum = 0)
        {
            return new SquaredOutlineCell(name, statusBarName, transformX, transformY, needs2X, needsY, multichannel, rightMinMax, rightMax, leftRight, left, customProcess, defaultXPoints, defaultYPoints, expandDataBoundNum);
        }

        public NSLayoutConstraint[] CreateConstraints(
          NSView plotView,
          NSView[] views)
        {
            // The constraints themselves come from GridConstraintFactory; this class only adds the
            // stored relayer value and binding mode.
            return GridConstraintFactory.CreateGridConstraints(plotView, views, this.relayerValue, this.relayerType);
        }
    }

    /// <summary>
    /// Label-style text field: enabled but not editable, with no bezel, border or background, left
    /// aligned on a single line in the label theme.
    /// </summary>
    public class ThemedTextField : ThemedTextField2
    {
        public ThemedTextField()
        {
            this.Enabled = true;
            this.Editable = false;
            this.Bezeled = false;
            this.Bordered = false;
            this.DrawsBackground = false;
            this.Alignment = NSTextAlignment.Left;
            this.UsesSingleLineMode = true;
            this.TextTheme = ThemeArgs.Label;
            // Turned off so the field's position and size come from Auto Layout constraints rather
            // than its autoresizing mask.
            this.TranslatesAutoresizingMaskIntoConstraints = false;
            this.Font = AppFonts.SystemFontMedium;
        }
    }
}
