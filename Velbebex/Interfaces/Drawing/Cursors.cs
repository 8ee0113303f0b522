/*
 * Names the mouse pointer shapes a view can ask for.
 */
namespace Velbebex.Interfaces.Drawing
{
    /// <summary>
    /// The mouse pointers the views ask for.
    /// </summary>
    public enum Cursors
    {
        /// <summary>
        /// Members are numbered by position from 0, so inserting or reordering one changes the
        /// value of every member after it.
        /// </summary>
        Normal,
        DefaultNormal,
        Arrow,
        Wait,
        CrossHairs,
        DragAndDrop,
        SizeAll,
        SizeNS,
        SizeWE,
        SizeNESW,
        Windowed,
        Pan,
        Panning,
        Zoom,
        MoveAndMeasure,
        MovingAndMeasuring,
        IBeam,
        Drag,
        CanDrop,
        CannotDrop,
        Grab,
        Grabbing,
        Hand,
    }
}
