/*
 * Builds Auto Layout constraints that tile the children inside parent as a grid and returns them
 * unactivated. Horizontal fills rows left to right; any other direction fills columns top to
 * bottom, numberOfChildrenPerRow items per row or column. Edge children are pinned to the parent,
 * inner ones to their neighbours.
 */
using AppKit;
using System;
using System.Collections.Generic;

namespace SerialDecodingViews
{
		public static class GridConstraintFactory
		{
			public static NSLayoutConstraint[] CreateGridConstraints(NSView parent, NSView[] children, int numberOfChildrenPerRow, BindingMode direction)
			{
				var constraints = new List<NSLayoutConstraint>();
				bool isHorizontal = direction == BindingMode.Horizontal;
				// Ceiling division, so zero per row throws DivideByZeroException; 5 children at 3
				// per row gives 4/3+1 = 2 rows, and an empty array yields no constraints.
				var numberOfRows = (children.Length - 1 ) / numberOfChildrenPerRow + 1;
				var i = 0; 
				while(i < children.Length)
				{
					var row = isHorizontal ? i / numberOfChildrenPerRow : i % numberOfChildrenPerRow;
					var column = isHorizontal ? i % numberOfChildrenPerRow : i / numberOfChildrenPerRow;
					var isFirstRow = row == 0;
					var isFirstColumn = column == 0;
					// Holds the index of the last column, not a count: horizontal with 5 children
					// at 3 per row gives Min(2, 4) = 2.
					var numberOfColumns = isHorizontal ? System.Math.Min(numberOfChildrenPerRow - 1, children.Length - 1) : numberOfRows - 1;
					var isLastRow = row == (isHorizontal ? numberOfRows - 1 : System.Math.Min(numberOfChildrenPerRow - 1, children.Length - 1));
					var isLastColumn = column == numberOfColumns;
					if(isFirstColumn)
					{
						constraints.Add(NSLayoutConstraint.Create(children[i], NSLayoutAttribute.Left, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Left, 1, 0));
					}
					else
					{
						// The -1 offset makes each child overlap its left neighbour by one point;
						// in vertical order that neighbour sits numberOfChildrenPerRow items back.
						constraints.Add(NSLayoutConstraint.Create(children[i], NSLayoutAttribute.Left, NSLayoutRelation.Equal, isHorizontal ? children[i - 1] : children[i - numberOfChildrenPerRow], NSLayoutAttribute.Right, 1, -1));
					}
					if(isFirstRow)
					{
						constraints.Add(NSLayoutConstraint.Create(children[i], NSLayoutAttribute.Top, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Top, 1, 0));
					}
					else
					{
						constraints.Add(NSLayoutConstraint.Create(children[i], NSLayoutAttribute.Top, NSLayoutRelation.Equal, isHorizontal ? children[i - numberOfChildrenPerRow] : children[i - 1], NSLayoutAttribute.Bottom, 1, -1));
						// Children below the first row also share the right edge of the child
						// above, which keeps each column's edges aligned.
						constraints.Add(NSLayoutConstraint.Create(children[i], NSLayoutAttribute.Right, NSLayoutRelation.Equal, isHorizontal ? children[i - numberOfChildrenPerRow] : children[i - 1], NSLayoutAttribute.Right, 1, 0));
					}
					if(isLastColumn)
					{
						// Only less-or-equal, so the grid may stop short of the parent's right
						// edge, while the last row's bottom is pinned exactly.
						constraints.Add(NSLayoutConstraint.Create(children[i], NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, parent, NSLayoutAttribute.Right, 1, 0));
					}
					if(isLastRow)
					{
						constraints.Add(NSLayoutConstraint.Create(children[i], NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Bottom, 1, 0));
					}
					else if(!isFirstColumn)
					{
						constraints.Add(NSLayoutConstraint.Create(children[i], NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, isHorizontal ? children[i - 1] : children[i - numberOfChildrenPerRow], NSLayoutAttribute.Bottom, 1, 0));
					}
					i += 1;
				}
				return constraints.ToArray();
			}
		}
}
