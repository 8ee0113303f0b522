/*
 * Immutable record pairing a splitter handle view with an offset and a handle state. All three are
 * set once in the constructor and exposed read-only.
 */
using Velbebex.Common.Types.Views;

namespace SerialDecodingViews
{
	public class SplitterHandleInfo
	{
		readonly GridSplitterHandleView _target;
		readonly double _offset;
		readonly SplitterHandleState _state;

		public GridSplitterHandleView Target
		{
			get { return _target; }
		}

		public double Offset
		{
			get { return _offset; }
		}

		public SplitterHandleState State
		{
			get { return _state; }
		}

		public SplitterHandleInfo (GridSplitterHandleView target, double offset, SplitterHandleState state)
		{
			_state = state;
			_target = target;
			_offset = offset;
		}
	}
}
