/*
 * Popup view summarising several selected photos; it implements IPopupFrame by turning Close and
 * SetTitle into Closed and TitleChange events, which do nothing when no handler is attached.
 */
using System.Windows;
using System.Windows.Controls;
using Evvinor.UI.Dialogs;

namespace Evvinor.Plugin.DevicePhoto.Popup
{
    public partial class PhotoInfoViewMulti : UserControl, IPopupFrame
    {
        public PhotoInfoViewMulti()
        {
            this.InitializeComponent();            
            this.Loaded += new RoutedEventHandler(PhotoInfoViewMulti_Loaded);
        }

        /// <summary>
        /// Focus is set on Loaded because the button cannot take focus before the control is in the
        /// visual tree.
        /// </summary>
        private void PhotoInfoViewMulti_Loaded(object sender, RoutedEventArgs e)
        {
            this.ui_btnConfirm.Focus();
        }

        public event Close Closed;

        public void Close()
        {
            if (this.Closed != null)
            {
                this.Closed();
            }
        }

        public bool DialogResult { get; set; }

        public event SetTitle TitleChange;

        public void SetTitle(string title)
        {
            if (this.TitleChange != null)
            {
                this.TitleChange(title);
            }
        }
    }
}
