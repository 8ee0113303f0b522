namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// One way to place a popup: the point of the child given by ChildRelation goes on the point
    /// of the parent given by ParentRelation, Offset further away from the parent.
    /// </summary>
    public interface IPopupPosition
    {
        IPopupParent Parent { get; }
        PopupAttachment Attachment { get; }
        PopupRelation ParentRelation { get; set; }
        PopupRelation ChildRelation { get; set; }
        int Offset { get; set; }
    }
}
