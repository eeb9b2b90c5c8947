// Stand-in for the Evvinor host's popup window and the IPopupFrame contract (Evvinor.UI.Dialogs).
using System.Windows;

namespace Evvinor.UI.Dialogs
{
    public delegate void Close();

    public delegate void SetTitle(string title);

    /// <summary>A view that the popup window shows; it raises Closed to close the window.</summary>
    public interface IPopupFrame
    {
        event Close Closed;
        void Close();
        bool DialogResult { get; set; }
        event SetTitle TitleChange;
        void SetTitle(string title);
    }

    /// <summary>The host's popup window: shows an IPopupFrame and closes when the frame raises Closed.</summary>
    public class PopupWindow : Window
    {
        public PopupWindow(IPopupFrame frame)
        {
            Content = frame;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            Owner = Application.Current == null ? null : Application.Current.MainWindow;
            WindowStartupLocation = Owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
            frame.Closed += () => Close();
            frame.TitleChange += title => Title = title;
        }
    }
}
