using System;

namespace Velbebex.Services.PopupService
{
    public interface IPopupWindow
    {
        object Body { get; }
        bool IsClosed { get; }
        event Action Closed;
        void Close();
    }
}
