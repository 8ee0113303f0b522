using System;

namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// Names one popup window: its id and the tag of what it shows.
    /// </summary>
    public class PopupIdentifiers
    {
        public PopupIdentifiers(Guid id, string tag)
        {
            Id = id;
            Tag = tag;
        }

        public Guid Id { get; }

        public string Tag { get; }

        public override string ToString() => string.IsNullOrEmpty(Tag) ? Id.ToString() : Tag + "_" + Id;
    }
}
