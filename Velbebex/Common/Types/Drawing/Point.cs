/*
 * An integer X and Y pair; as a mutable struct, it is copied on assignment.
 */
namespace Velbebex.Common.Types.Drawing
{
    public struct Point
    {
        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }
        public int Y { get; set; }
    }
}
