namespace Velbebex.Services.PopupService
{
    public class PopupPosition : IPopupPosition
    {
        /// <summary>
        /// Parent and attachment are fixed; relations default to None, the middle of both axes, and
        /// Offset to 0.
        /// </summary>
        public PopupPosition(IPopupParent parent, PopupAttachment attachment)
        {
            Parent = parent;
            Attachment = attachment;
        }

        public IPopupParent Parent { get; }
        public PopupAttachment Attachment { get; }
        public PopupRelation ParentRelation { get; set; }
        public PopupRelation ChildRelation { get; set; }
        public int Offset { get; set; }
    }
}
