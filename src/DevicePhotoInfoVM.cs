/*
 * Fills the bindable fields of a photo properties popup for the first item of a selection. Over
 * USB MTP, OTG or WiFi MTP connections, the fields come only from the selected grid row's columns,
 * and the constructor returns early. For every other mode, the host's metadata manager reads the
 * file, and three passes fill the basic, EXIF and location groups; each pass first decides an Is
 * flag telling whether its group holds data. The confirm and close commands take the popup view as
 * their parameter and close it. A metadata callback fills the basic group from a source path.
 */
using System;
using System.IO;
using System.Windows;
using System.Data;
using System.Collections;
using System.Windows.Input;
using Evvinor.Plugin.DeviceCommonLib;
using Evvinor.Interface.Multimedia;
using Evvinor.Interface.Multimedia.Metadata;
using Evvinor.MVVM;
using Evvinor.Interface.Device;
using Evvinor.Locale.Resources;
using Evvinor.Plugin.DevicePhoto.Popup;
using Evvinor.Interface.Framework;

namespace Evvinor.Plugin.DevicePhoto
{
    public class DevicePhotoInfoVM : ViewModelBase
    {
        #region Defines
        private DataTable _dataTable = null;
        private IList _datas = null;
        private ConnectionMode _connMode;
        /// <summary>
        /// Gives access to the plugin host's file format manager, which names the media type, and
        /// its metadata manager, which reads image metadata.
        /// </summary>
        private DevicePhotoPlugin _plugin;
        /// <summary>
        /// Set by MetaData_Callback on each completed call before the type and source path checks,
        /// so it can end up null.
        /// </summary>
        private IMetaDataInfo_ metaInfo;
        /// <summary>
        /// The selected row this popup describes; only the first entry of the selection is used,
        /// and the confirm command clears this reference.
        /// </summary>
        private DataRowView _dataRow;
        #endregion

        #region FileInfo Binding Properties
        private string _fileName;
        private string _filePath;
        private string _mediaType;
        private string _fileSize;
        private string _dateAdded;
        public string FileName
        {
            get { return this._fileName; }
            set
            {
                this._fileName = value;
                OnPropertyChanged("FileName");
            }
        }
        /// <summary>
        /// True when the basic file group has data; set by the MTP branch of the constructor,
        /// ShowBasicInfo and SetInfoForMTP.
        /// </summary>
        public Boolean IsBasic { get; set; }
        public string FilePath
        {
            get { return this._filePath; }
            set
            {
                this._filePath = value;
                OnPropertyChanged("FilePath");
            }
        }
        public string MediaType
        {
            get { return this._mediaType; }
            set
            {
                this._mediaType = value;
                OnPropertyChanged("MediaType");
            }
        }
        public string FileSize
        {
            get { return this._fileSize; }
            set
            {
                this._fileSize = value;
                OnPropertyChanged("FileSize");
            }
        }
        /// <summary>
        /// Unlike the properties above, this one and the remaining auto properties raise no change
        /// notice, so a value assigned after a view has read it does not refresh that view.
        /// </summary>
        public string ImageSize { get; set; }
        public string ImageDimmension { get; set; }
        public string DateAdded
        {
            get { return this._dateAdded; }
            set
            {
                this._dateAdded = value;
                OnPropertyChanged("DateAdded");
            }
        }
        public string DateModified { get; set; }
        public string DatePictured { get; set; }
        public string Tag { get; set; }
        #endregion

        #region EXIF Binding Properties
        /// <summary>
        /// Stays false unless ShowExifInfo finds EXIF data; the MTP branch of the constructor never
        /// sets it.
        /// </summary>
        public Boolean IsExif { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Orientation { get; set; }
        public string MaxApertureValue { get; set; }
        public string FocalLength { get; set; }
        public string ShutterSpeed { get; set; }
        public string Aperture { get; set; }
        public string ExposureCompensation { get; set; }
        public string ExposureProgram { get; set; }
        public string Photometry { get; set; }
        public string ISOSpeed { get; set; }
        public string WhiteBalance { get; set; }
        public string Flash { get; set; }
        public string FlashMode { get; set; }
        public string RedEyeReduction { get; set; }
        public string ColorSpace { get; set; }
        public string CaptureType { get; set; }
        public string ExifVersion { get; set; }
        #endregion

        #region Location Binding Properties
        /// <summary>
        /// Stays false unless ShowLocationInfo finds GPS data; the MTP branch of the constructor
        /// never sets it.
        /// </summary>
        public Boolean IsLocation { get; set; }
        public string Location { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string GPSBasis { get; set; }
        public string GPSTagVersion { get; set; }
        #endregion

        /// <summary>
        /// _originTable is cloned only for its column layout, which copies no rows; datas must hold
        /// at least one item, and its first entry must be a DataRowView or the row reads below
        /// throw.
        /// </summary>
        public DevicePhotoInfoVM(DevicePhotoPlugin plugin, DataTable _originTable, IList datas, ConnectionMode connMode)
        {
            _connMode = connMode;
            _plugin = plugin;

            this._dataTable = _originTable.Clone();
            this._datas = datas;

            _dataRow = _datas[0] as DataRowView;

            string file = _dataRow["FilePath"].ToString();
            // Collapses doubled backslashes into single ones, so a stored path such as
            // C:\\Photos\\a.jpg becomes C:\Photos\a.jpg before it is split or read.
            file = file.Replace("\\\\", "\\");

            // Over these connections the file is not read locally: every field comes from the
            // row's own columns, and the early return leaves the EXIF and location groups empty
            // with their flags false.
            if (_connMode == ConnectionMode.USBMTP || this._connMode == ConnectionMode.OTG || this._connMode == ConnectionMode.WiFiMTP)
            {
                // An empty FileSize cell counts as 0 bytes before long.Parse; any other
                // non-numeric text makes the parse throw.
                this.FileSize = Util.GetFileSize(long.Parse(_dataRow["FileSize"].ToString() == "" ? "0" : _dataRow["FileSize"].ToString()));

                this.FileName = _dataRow["FileName"].ToString();
                this.FilePath = Path.GetDirectoryName(file);

                string width = _dataRow["Width"].ToString();
                string height = _dataRow["Height"].ToString();

                // A size shows only when both sides are present and nonzero, e.g. 4000 and 3000
                // give "4000 X 3000", while a width of 0 leaves it empty.
                if (!string.IsNullOrEmpty(width) && !width.Equals("0") && !string.IsNullOrEmpty(height) && !height.Equals("0"))
                {                    
                    this.ImageSize = width + " X " + height;
                }
                else
                {
                    this.ImageSize = string.Empty;
                }
                this.DateAdded = _dataRow["Date"].ToString();

                // Empty cells leave DateModified, DatePictured and ImageDimmension at null rather
                // than an empty string.
                if (!string.IsNullOrEmpty(_dataRow["DateModified"].ToString()))
                {
                    this.DateModified = _dataRow["DateModified"].ToString();
                }   

                if (!string.IsNullOrEmpty(_dataRow["ShootingDate"].ToString()))
                {
                    this.DatePictured = _dataRow["ShootingDate"].ToString();
                }

                if (!string.IsNullOrEmpty(_dataRow["ImageDimmension"].ToString()))
                {
                    this.ImageDimmension = _dataRow["ImageDimmension"].ToString();
                }

                // The media type is looked up from the raw row path, not from the
                // backslash-collapsed one.
                EMediaType eMediatype = _plugin.PluginHost.FileFormatManager.RetrieveFileMediaType(_dataRow["FilePath"].ToString());
                this.MediaType = _plugin.PluginHost.FileFormatManager.GetMediaTypeString(eMediatype);
                this.IsBasic = true;
                return;
            }

            ImageMetadata m;
            // If the metadata cannot be read, no field is set and all three flags stay false.
            if (_plugin.PluginHost.MetadataManager.GetImageMetadata(file, out m))
            {
                ShowBasicInfo(m);
                ShowExifInfo(m);
                ShowLocationInfo(m);
            }
        }

        /// <summary>
        /// Decides IsBasic by checking whether every listed field prints as empty; only when
        /// IsBasic is true does it copy the name, directory, size, dates, DPI and media type into
        /// the bound fields.
        /// </summary>
        private void ShowBasicInfo(ImageMetadata metadata)
        {
            if (string.IsNullOrEmpty(metadata.FilePath) && string.IsNullOrEmpty(metadata.Extention)
              && string.IsNullOrEmpty(metadata.FileSize.ToString()) && string.IsNullOrEmpty(metadata.Width.ToString())
              && string.IsNullOrEmpty(metadata.Width.ToString()) && string.IsNullOrEmpty(metadata.Height.ToString())
              && string.IsNullOrEmpty(metadata.CreateDate.ToString()) && string.IsNullOrEmpty(metadata.ModifyDate.ToString())
              && string.IsNullOrEmpty(metadata.DatePictured.ToString()))
            {
                this.IsBasic = false;
            }
            else
            {
                this.IsBasic = true;
            }


            if (this.IsBasic == true)
            {
                this.FileName = metadata.FileName;
                this.FilePath = Path.GetDirectoryName(metadata.FilePath);
                this.FileSize = Util.GetFileSize(metadata.FileSize);
                String width = metadata.Width.ToString();
                String height = metadata.Height.ToString();

                if (!string.IsNullOrEmpty(width) && !width.Equals("0") && !string.IsNullOrEmpty(height) && !height.Equals("0"))
                {
                    this.ImageSize = width + " X " + height;                    
                }
                else
                {
                    this.ImageSize = string.Empty;
                }
                this.DateAdded = metadata.CreateDate.ToString();

                this.DateModified = metadata.ModifyDate.ToString();

                // A null shooting date shows as an empty string instead of null.
                if (metadata.DatePictured == null)
                    this.DatePictured = string.Empty;
                else
                    this.DatePictured = metadata.DatePictured.ToString();
                // DPI text gets a unit suffix, so "72" becomes "72dpi"; without DPI text,
                // ImageDimmension keeps its earlier value.
                if (!string.IsNullOrEmpty(metadata.ImageDPIInfo))
                {
                    this.ImageDimmension = string.Format("{0}dpi", metadata.ImageDPIInfo);
                }


                EMediaType eMediatype = _plugin.PluginHost.FileFormatManager.RetrieveFileMediaType(metadata.FilePath);
                this.MediaType = _plugin.PluginHost.FileFormatManager.GetMediaTypeString(eMediatype);
            }
        }

        /// <summary>
        /// IsExif becomes true when Exif exists and at least one of the twelve tested fields is
        /// non-empty. ShutterSpeed, ISOSpeedRatings, WhiteBalance and ScreenCaptureType are not
        /// tested, so an Exif block holding only those counts as empty and none of it is copied.
        /// </summary>
        private void ShowExifInfo(ImageMetadata metadata)
        {
            if (metadata.Exif != null)
            {
                if ((String.IsNullOrEmpty(metadata.Exif.Model))
                    && (String.IsNullOrEmpty(metadata.Exif.Manufacturer))
                    && (String.IsNullOrEmpty(metadata.Exif.Orientation))
                    && (String.IsNullOrEmpty(metadata.Exif.MaxApertureValue))
                    && (String.IsNullOrEmpty(metadata.Exif.FocalLength))
                    && (String.IsNullOrEmpty(metadata.Exif.FNumber))
                    && (String.IsNullOrEmpty(metadata.Exif.ExposureBias))
                    && (String.IsNullOrEmpty(metadata.Exif.ExposureProgram))
                    && (String.IsNullOrEmpty(metadata.Exif.MeteringMode))
                    && (String.IsNullOrEmpty(metadata.Exif.Flash))
                    && (String.IsNullOrEmpty(metadata.Exif.ColorSpace))
                    && (String.IsNullOrEmpty(metadata.Exif.ExifVersion)))
                {
                    this.IsExif = false;
                }
                else
                {
                    this.IsExif = true;
                }
            }
            else
            {
                this.IsExif = false;
            }

            // The null check above guarantees that Exif is set whenever IsExif is true.
            if (this.IsExif == true)
            {
                this.Manufacturer = metadata.Exif.Manufacturer;
                this.Model = metadata.Exif.Model;
                this.Orientation = metadata.Exif.Orientation;
                this.MaxApertureValue = metadata.Exif.MaxApertureValue;
                this.FocalLength = metadata.Exif.FocalLength;
                this.ShutterSpeed = metadata.Exif.ShutterSpeed;
                // Some EXIF names differ from the bound ones: FNumber feeds Aperture, ExposureBias
                // feeds ExposureCompensation and MeteringMode feeds Photometry.
                this.Aperture = metadata.Exif.FNumber;
                this.ISOSpeed = metadata.Exif.ISOSpeedRatings;
                this.WhiteBalance = metadata.Exif.WhiteBalance;
                this.ExposureCompensation = metadata.Exif.ExposureBias;
                this.ExposureProgram = metadata.Exif.ExposureProgram;
                this.Photometry = metadata.Exif.MeteringMode;
                this.Flash = metadata.Exif.Flash;
                // Flash mode and red-eye reduction always show empty; only Flash carries flash
                // data.
                this.FlashMode = "";
                this.RedEyeReduction = "";
                this.ColorSpace = metadata.Exif.ColorSpace;
                this.CaptureType = metadata.Exif.ScreenCaptureType;
                this.ExifVersion = metadata.Exif.ExifVersion;
            }
        }

        /// <summary>
        /// Follows the same pattern as ShowExifInfo with four GPS fields; GPSProcessingMethod is
        /// copied into GPSBasis but not tested, so on its own it does not set IsLocation.
        /// </summary>
        private void ShowLocationInfo(ImageMetadata metadata)
        {
            if (metadata.Exif != null)
            {
                if ((String.IsNullOrEmpty(metadata.Exif.GPSAreaInformation))
                    && (String.IsNullOrEmpty(metadata.Exif.GPSLongitude))
                    && (String.IsNullOrEmpty(metadata.Exif.GPSLatitude))
                    && (String.IsNullOrEmpty(metadata.Exif.GPSVersionID)))
                {
                    this.IsLocation = false;
                }
                else
                {
                    this.IsLocation = true;
                }
            }
            else
            {
                this.IsLocation = false;
            }

            if (this.IsLocation == true)
            {
                this.Location = metadata.Exif.GPSAreaInformation;
                this.Latitude = metadata.Exif.GPSLatitude;
                this.Longitude = metadata.Exif.GPSLongitude;
                this.GPSBasis = metadata.Exif.GPSProcessingMethod;
                this.GPSTagVersion = metadata.Exif.GPSVersionID;
            }
        }

        #region Command
        /// <summary>
        /// Built on first read and cached, so bindings always get the same command object; it can
        /// always execute.
        /// </summary>
        private RelayCommand _CloseCommand;
        public ICommand CloseCommand
        {
            get
            {
                return _CloseCommand ??
                       (_CloseCommand = new RelayCommand(new Action<object>(CloseCommand_Execute), canexecute => true));
            }
        }
        /// <summary>
        /// Expects the popup view as the command parameter; any other object, including null, makes
        /// it do nothing. Closing raises the view's Closed event.
        /// </summary>
        public void CloseCommand_Execute(object sender)
        {
            DevicePhotoInfoView obj = sender as DevicePhotoInfoView;
            if (obj != null)
                obj.Close();
        }
        private RelayCommand _ConfirmCommand;
        public ICommand ConfirmCommand
        {
            get
            {
                return _ConfirmCommand ??
                       (_ConfirmCommand= new RelayCommand(new Action<object>(ConfirmCommand_Execute), 
                       canexecute =>{ return true;}));                       
            }
        }
        /// <summary>
        /// Drops this model's reference to the selected row before closing; the row itself is not
        /// changed.
        /// </summary>
        public void ConfirmCommand_Execute(object sender)
        {
            _dataRow = null;
            CloseCommand_Execute(sender);
        }
        #endregion

        #region For information of MTP Device
        /// <summary>
        /// Returns false when a completed call delivers no IMetaDataInfo_ or one with an empty
        /// SourcePath, and true otherwise; statuses other than Completed are ignored.
        /// </summary>
        private Boolean MetaData_Callback(CallbackInfo info)
        {
            if (info.Status == CallStatus.Completed)
            {
                metaInfo = info.MetaDataInfo as IMetaDataInfo_;
                if (metaInfo == null)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(metaInfo.SourcePath))
                {
                    return false;
                }
                SetInfoForMTP(metaInfo);
            }
            return true;
        }
        /// <summary>
        /// Only the name, directory and media type are derived from the source path, so the other
        /// basic fields keep their earlier values.
        /// </summary>
        private void SetInfoForMTP(IMetaDataInfo_ metadata)
        {
            this.IsBasic = true;
            this.FileName = GetFileName(metadata.SourcePath);
            this.FilePath = Path.GetDirectoryName(metadata.SourcePath);
            EMediaType eMediatype = _plugin.PluginHost.FileFormatManager.RetrieveFileMediaType(metadata.SourcePath);
            this.MediaType = _plugin.PluginHost.FileFormatManager.GetMediaTypeString(eMediatype);
        }
        /// <summary>
        /// Returns the full directory of the path; FileInfo does not need the file to exist.
        /// </summary>
        private string GetFilePath(string filePath)
        {
            FileInfo fi = new FileInfo(filePath);
            return fi.Directory.FullName;
        }
        /// <summary>
        /// Returns the last path segment, e.g. "a.jpg" for C:\Photos\a.jpg.
        /// </summary>
        private string GetFileName(string filePath)
        {
            FileInfo fi = new FileInfo(filePath);
            return fi.Name;
        }
        #endregion
    }
}
