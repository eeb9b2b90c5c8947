/*
 * Summarises a multi-item selection for the multi-photo popup. The constructor walks the selected
 * rows once, collecting each distinct upper-case file extension and summing the FileSize cells. It
 * then formats the item count through a localized string, the extensions as a comma list and the
 * total as B, KB or MB. The confirm command closes the view passed to it.
 */
using System;
using System.IO;
using Evvinor.MVVM;
using System.Data;
using System.Windows;
using System.Collections;
using System.Windows.Input;
using Evvinor.Locale.Resources;

namespace Evvinor.Plugin.DevicePhoto.Popup
{
    class PhotoInfoViewMultiVM : ViewModelBase
    {
        public string FileCount { get; set; }
        public string FileType { get; set; }
        public string FileSize { get; set; }

        /// <summary>
        /// obj must be an IList of DataRowView; a null or other object makes the loop throw.
        /// </summary>
        public PhotoInfoViewMultiVM(Object obj)
        {
            IList ilistData = obj as IList;

            string itemtype = "";
            long itemsize = 0;
            String temp_type;

            foreach (DataRowView data in ilistData)
            {
                temp_type = GetFileType(data).ToUpperInvariant();
                // Wrapping both sides in ", " matches whole entries only: with itemtype "JPG, PNG,
                // ", searching for ", JPG, " in ", JPG, PNG, " succeeds, while a new "JP" is not
                // found inside JPG and is appended.
                if ((", " + itemtype).IndexOf(", " + temp_type + ", ") == -1)
                {
                    itemtype = itemtype + temp_type + ", ";
                }                
                // An empty FileSize cell counts as 0 bytes.
                itemsize = itemsize + System.Convert.ToInt64(data["FileSize"].ToString() == "" ? "0" : data["FileSize"].ToString());
            }

            FileCount = string.Format(Res.MNU_TotalCount, ilistData.Count);
            // Strips the trailing ", ", so "JPG, PNG, " becomes "JPG, PNG"; an empty selection
            // gives an empty string.
            FileType = itemtype.Length >= 2 ? itemtype.Substring(0, itemtype.Length - 2) : string.Empty;
            FileSize = FileSizeParser(itemsize.ToString());
        }

        /// <summary>
        /// Thresholds are strict: exactly 1048576 bytes gives a ratio of 1, not above it, so it
        /// prints "1024 KB"; 1536 bytes prints "1.5 KB" and 512 bytes prints "512 B".
        /// </summary>
        private string FileSizeParser(string filesize)
        {
            float size = float.Parse(filesize);
            if ((size / 1048576) > 1)
                return string.Format("{0:0.##} MB", (size / 1048576));
            else if ((size / 1024) > 1)
                return string.Format("{0:0.##} KB", (size / 1024));
            else
                return string.Format("{0:0.##} B", size);
        }

        private string GetFileType(DataRowView data)
        {
            String fileName = data.Row["FileName"].ToString();
            String fileType = Path.GetExtension(fileName);
            // Drops the leading dot, so "a.jpg" yields "jpg"; a name without an extension yields
            // an empty string.
            return fileType.Length > 0 ? fileType.Substring(1) : string.Empty;
        }


        #region Command
        private RelayCommand _ConfirmCommand;
        public ICommand ConfirmCommand
        {
            get
            {
                return _ConfirmCommand ??
                       (_ConfirmCommand = new RelayCommand(new Action<object>(ConfirmCommand_Execute),
                       canexecute => { return true; }));
            }
        }
        public void ConfirmCommand_Execute(object sender)
        {
            PhotoInfoViewMulti obj = sender as PhotoInfoViewMulti;
            if (obj != null)
                obj.Close();
        }
        #endregion
    }
}
