/*
 * Loads every file under each storage folder, keeps the ones the host reports as images with
 * readable metadata as rows of a DataTable, and filters that table's default view by storage and
 * by file name. The constructor builds the columns, wires the commands and only then calls
 * LoadPhotos, so rows exist before any binding reads ItemsTable. Adding files copies them into one
 * storage folder and appends rows through AddPhotoRow, the same path loading uses, while deleting
 * removes both the file and its row. View type and grouping are written to application settings on
 * every assignment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Evvinor.Interface.Device;
using Evvinor.Interface.Multimedia;
using Evvinor.Interface.Multimedia.Metadata;
using Evvinor.MVVM;
using Evvinor.Plugin.DeviceCommonLib;
using Evvinor.Plugin.DevicePhoto.Popup;
using Evvinor.Plugin.DevicePhoto.Views;
using Evvinor.UI.Controls;
using Evvinor.UI.Dialogs;

namespace Evvinor.Plugin.DevicePhoto
{
    /// <summary>
    /// The photo list's view model: the photos of the device's storages, one row a photo in ItemsTable,
    /// the storage and search filter, and the list screen's commands.
    /// </summary>
    public class DevicePhotoVM : ViewModelBase
    {
        #region Defines
        private DevicePhotoPlugin _plugin;
        private ConnectionMode _connMode;
        /// <summary>
        /// Folder i holds the storage (EMemoryType)(i + 1), and AddFiles indexes back with the enum
        /// value minus one.
        /// </summary>
        private string[] _storageFolders;
        private ViewType _photoViewType;
        private PhotoGroupingKind _groupingType;
        private ListSortDirection _sortType = ListSortDirection.Ascending;
        private bool _uiUpdate;
        private bool _addFileFinished;
        /// <summary>
        /// Total adds no storage condition to the row filter.
        /// </summary>
        private EMemoryType _useViewEMemoryType = EMemoryType.Total;
        private string _searchText = string.Empty;
        #endregion

        /// <param name="storageFolders">the device's storages, in EMemoryType order from Internal</param>
        public DevicePhotoVM(DevicePhotoPlugin plugin, ConnectionMode connMode, string[] storageFolders)
        {
            _plugin = plugin;
            _connMode = connMode;
            _storageFolders = storageFolders;
            // The settings are stored as ints and cast back to the enums here.
            _photoViewType = (ViewType)Properties.Settings.Default.PhotoListViewType;
            _groupingType = (PhotoGroupingKind)Properties.Settings.Default.PhotoThumbnailType;

            // EMemoryType is kept as text so that ApplyFilter can compare it with the enum's name.
            ItemsTable = new DataTable();
            foreach (string name in new[] { "FileName", "FilePath", "Resolution", "ImageDimmension", "GroupingPath", "EMemoryType" })
            {
                ItemsTable.Columns.Add(name, typeof(string));
            }
            // Typed columns make sorting by size, dimensions or date numeric or chronological
            // rather than textual.
            ItemsTable.Columns.Add("FileSize", typeof(long));
            ItemsTable.Columns.Add("Width", typeof(int));
            ItemsTable.Columns.Add("Height", typeof(int));
            // Date columns take DBNull when the metadata has no value, as ShootingDate and
            // DatePictured do.
            foreach (string name in new[] { "Date", "DateCreated", "DateModified", "ShootingDate", "DatePictured" })
            {
                ItemsTable.Columns.Add(name, typeof(DateTime));
            }

            AddCommand = new RelayCommand(AddCommand_Execute, null);
            // Delete, Save, Open and Information receive the selected items as their parameter and
            // use HasItems as their can-execute test.
            DeleteCommand = new RelayCommand(items => DeletePhotos((IList)items), HasItems);
            SaveCommand = new RelayCommand(SaveCommand_Execute, HasItems);
            OpenCommand = new RelayCommand(OpenCommand_Execute, HasItems);
            InformationCommand = new RelayCommand(InformationCommand_Execute, HasItems);
            ViewTypeCommand = new RelayCommand(viewType => PhotoViewType = (ViewType)viewType, null);
            GroupingCommand = new RelayCommand(kind => GroupingType = (PhotoGroupingKind)kind, null);

            // Runs last, because AddPhotoRow needs the columns created above.
            LoadPhotos();
        }

        #region Binding Properties
        public DataTable ItemsTable { get; private set; }

        public ViewType PhotoViewType
        {
            get { return _photoViewType; }
            // Settings are saved on every set, even when the value is unchanged.
            set
            {
                _photoViewType = value;
                Properties.Settings.Default.PhotoListViewType = (int)value;
                Properties.Settings.Default.Save();
                OnPropertyChanged("PhotoViewType");
            }
        }

        public PhotoGroupingKind GroupingType
        {
            get { return _groupingType; }
            set
            {
                _groupingType = value;
                Properties.Settings.Default.PhotoThumbnailType = (int)value;
                Properties.Settings.Default.Save();
                OnPropertyChanged("GroupingType");
            }
        }

        public ListSortDirection SortType
        {
            get { return _sortType; }
            set
            {
                _sortType = value;
                OnPropertyChanged("SortType");
            }
        }

        /// <summary>Set when the list has changed, so that the view refreshes its style and groups.</summary>
        public bool UIUpdate
        {
            get { return _uiUpdate; }
            set
            {
                _uiUpdate = value;
                OnPropertyChanged("UIUpdate");
            }
        }

        /// <summary>Set when added photos are listed, so that the view focuses the list.</summary>
        public bool AddFileFinished
        {
            get { return _addFileFinished; }
            set
            {
                _addFileFinished = value;
                OnPropertyChanged("AddFileFinished");
            }
        }

        /// <summary>The storage whose photos the list shows; Total shows every storage.</summary>
        public EMemoryType UseViewEMemoryType
        {
            get { return _useViewEMemoryType; }
            set
            {
                // The filter is applied before the notification, so the view is already filtered
                // when listeners react.
                _useViewEMemoryType = value;
                ApplyFilter();
                OnPropertyChanged("UseViewEMemoryType");
            }
        }

        /// <summary>The list shows only the photos whose file name holds this text.</summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                ApplyFilter();
                OnPropertyChanged("SearchText");
            }
        }
        #endregion

        public ConnectionMode getConMode()
        {
            return _connMode;
        }

        #region Photos
        private void LoadPhotos()
        {
            // Clearing first keeps a reload from listing photos twice.
            ItemsTable.Rows.Clear();
            for (int i = 0; i < _storageFolders.Length; i++)
            {
                // AllDirectories includes subfolders. A folder that does not exist makes
                // EnumerateFiles throw, and that exception leaves the constructor.
                foreach (string file in Directory.EnumerateFiles(_storageFolders[i], "*", SearchOption.AllDirectories))
                {
                    // With the folders [A, B], rows from A are tagged (EMemoryType)1 and rows from
                    // B are tagged (EMemoryType)2.
                    AddPhotoRow(file, (EMemoryType)(i + 1));
                }
            }
            UIUpdate = true;
        }

        private void AddPhotoRow(string path, EMemoryType memoryType)
        {
            ImageMetadata m;
            // Short-circuit evaluation reads metadata only for files classed as images. Any other
            // file, or a failed metadata read, is skipped without a row.
            if (_plugin.PluginHost.FileFormatManager.RetrieveFileMediaType(path) != EMediaType.Image
                || !_plugin.PluginHost.MetadataManager.GetImageMetadata(path, out m))
            {
                return;
            }

            DataRow row = ItemsTable.NewRow();
            row["FileName"] = m.FileName;
            row["FilePath"] = m.FilePath;
            row["FileSize"] = m.FileSize;
            row["Width"] = m.Width;
            row["Height"] = m.Height;
            // A width of 4000 and a height of 3000 give "4000 X 3000".
            row["Resolution"] = m.Width + " X " + m.Height;
            // The chained assignment stores the creation date in both Date and DateCreated.
            row["Date"] = row["DateCreated"] = m.CreateDate;
            row["DateModified"] = m.ModifyDate;
            // The cast to object gives both branches of the conditional a common type, and a
            // missing date becomes DBNull.
            row["ShootingDate"] = row["DatePictured"] = m.DatePictured.HasValue ? (object)m.DatePictured.Value : DBNull.Value;
            // A DPI text of "72" gives "72dpi", and a missing value stays empty.
            row["ImageDimmension"] = string.IsNullOrEmpty(m.ImageDPIInfo) ? string.Empty : string.Format("{0}dpi", m.ImageDPIInfo);
            // The containing folder of the file, which the view can group on.
            row["GroupingPath"] = Path.GetDirectoryName(m.FilePath);
            row["EMemoryType"] = memoryType.ToString();
            ItemsTable.Rows.Add(row);
        }

        private void ApplyFilter()
        {
            List<string> conditions = new List<string>();
            if (UseViewEMemoryType != EMemoryType.Total)
            {
                // Format inserts the enum's name, for example EMemoryType = 'Internal', which
                // matches the text stored by AddPhotoRow.
                conditions.Add(string.Format("EMemoryType = '{0}'", UseViewEMemoryType));
            }
            if (!string.IsNullOrEmpty(SearchText))
            {
                // LIKE takes *, %, [ and ] as wildcards unless bracketed; a quote is doubled.
                string text = Regex.Replace(SearchText, @"[\*%\[\]]", "[$0]").Replace("'", "''");
                // A search for 5%a'b becomes FileName LIKE '*5[%]a''b*', so the percent sign and
                // the quote match themselves.
                conditions.Add(string.Format("FileName LIKE '*{0}*'", text));
            }
            // With no conditions the filter is an empty string, which shows every row. Two
            // conditions must both hold.
            ItemsTable.DefaultView.RowFilter = string.Join(" AND ", conditions);
        }

        /// <summary>Copies the files into the storage shown (All: Internal memory 1) and lists them.</summary>
        public void AddFiles(IEnumerable<string> files)
        {
            EMemoryType memoryType = UseViewEMemoryType;
            // Total, or a storage with no folder (for example storage 3 when only two folders were
            // given), falls back to Internal.
            if (memoryType == EMemoryType.Total || (int)memoryType > _storageFolders.Length)
            {
                memoryType = EMemoryType.Internal;
            }

            foreach (string file in files)
            {
                // Only the file name is kept, so every file lands directly in the storage folder.
                string target = Path.Combine(_storageFolders[(int)memoryType - 1], Path.GetFileName(file));
                // A name that already exists is skipped, with no overwrite and no row. This also
                // applies to the second file of a batch that has the same name as the first.
                if (!File.Exists(target))
                {
                    File.Copy(file, target);
                    AddPhotoRow(target, memoryType);
                }
            }
            // This is set after the loop even when no file was copied.
            AddFileFinished = true;
        }

        /// <summary>Deletes the photos from the device and from the list.</summary>
        public void DeletePhotos(IList items)
        {
            // The selection is copied first so that rows can be removed while looping. Each file
            // is deleted before its row, so if File.Delete throws, that row stays and later items
            // are not touched.
            foreach (DataRowView item in items.Cast<DataRowView>().ToList())
            {
                File.Delete(item["FilePath"].ToString());
                ItemsTable.Rows.Remove(item.Row);
            }
        }

        /// <summary>Copies the photos into the folder.</summary>
        public void SavePhotos(IList items, string folder)
        {
            foreach (DataRowView item in items)
            {
                // The copy is named after the FileName column and replaces any file of that name
                // in the folder.
                File.Copy(item["FilePath"].ToString(), Path.Combine(folder, item["FileName"].ToString()), true);
            }
        }
        #endregion

        #region Command
        public ICommand AddCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand OpenCommand { get; private set; }
        public ICommand InformationCommand { get; private set; }
        public ICommand ViewTypeCommand { get; private set; }
        public ICommand GroupingCommand { get; private set; }

        private static bool HasItems(object items)
        {
            // Null, a value that is not an IList, or an empty list all give false.
            IList list = items as IList;
            return list != null && list.Count > 0;
        }

        private void AddCommand_Execute(object sender)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Filter = "Image files|*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.tif;*.tiff";
            if (dialog.ShowDialog() == true)
            {
                AddFiles(dialog.FileNames);
            }
        }

        private void SaveCommand_Execute(object items)
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SavePhotos((IList)items, dialog.SelectedPath);
                }
            }
        }

        private void OpenCommand_Execute(object items)
        {
            // The first selected item is the one opened. The viewer steps through the list's
            // current filtered and sorted view.
            DataRowView selected = (DataRowView)((IList)items)[0];
            List<DataRowView> photos = ItemsTable.DefaultView.Cast<DataRowView>().ToList();

            DevicePhotoOpenView view = new DevicePhotoOpenView();
            // FindIndex compares the underlying DataRow objects rather than the row-view objects
            // themselves.
            view.DataContext = new DevicePhotoOpenViewVM(view, this, photos, photos.FindIndex(photo => photo.Row == selected.Row));

            Window window = new Window();
            window.Title = selected["FileName"].ToString();
            window.Content = view;
            window.Width = 1024;
            window.Height = 768;
            // The viewer is owned by the main window, and ShowDialog blocks until it closes.
            window.Owner = Application.Current.MainWindow;
            window.ShowDialog();
        }

        private void InformationCommand_Execute(object items)
        {
            // The selection is copied into a new list for the popup to hold.
            IList photos = new ArrayList((IList)items);
            IPopupFrame frame;
            // One photo opens the detail view, which also gets the table and connection mode.
            // Several photos open the combined view.
            if (photos.Count == 1)
            {
                frame = new DevicePhotoInfoView() { DataContext = new DevicePhotoInfoVM(_plugin, ItemsTable, photos, _connMode) };
            }
            else
            {
                frame = new PhotoInfoViewMulti() { DataContext = new PhotoInfoViewMultiVM(photos) };
            }
            new PopupWindow(frame).ShowDialog();
        }
        #endregion
    }
}
