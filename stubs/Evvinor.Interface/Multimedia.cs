// Stand-in for the Evvinor host's multimedia services (Evvinor.Interface.Multimedia):
// media types told by extension, and image metadata read with the MetadataExtractor package.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;
using Evvinor.Interface.Multimedia.Metadata;
using Directory = MetadataExtractor.Directory;

namespace Evvinor.Interface.Multimedia
{
    public enum EMediaType { Unknown, Image }

    public class FileFormatManager
    {
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff" };

        public EMediaType RetrieveFileMediaType(string path)
        {
            string extension = Path.GetExtension(path).ToLowerInvariant();
            return ImageExtensions.Contains(extension) ? EMediaType.Image : EMediaType.Unknown;
        }

        public string GetMediaTypeString(EMediaType mediaType)
        {
            return mediaType.ToString();
        }
    }

    public class MetadataManager
    {
        /// <summary>Reads a picture's file values, EXIF and GPS tags; false for a file it can't read.</summary>
        public bool GetImageMetadata(string path, out ImageMetadata metadata)
        {
            metadata = null;
            IReadOnlyList<Directory> directories;
            try
            {
                directories = ImageMetadataReader.ReadMetadata(path);
            }
            catch (Exception ex) when (ex is ImageProcessingException || ex is IOException)
            {
                return false;
            }

            FileInfo file = new FileInfo(path);
            ExifIfd0Directory ifd0 = directories.OfType<ExifIfd0Directory>().FirstOrDefault();
            ExifSubIfdDirectory sub = directories.OfType<ExifSubIfdDirectory>().FirstOrDefault();
            GpsDirectory gps = directories.OfType<GpsDirectory>().FirstOrDefault();
            GeoLocation location = gps == null ? null : gps.GetGeoLocation();
            int dpi = FindInt(directories, "X Resolution");

            metadata = new ImageMetadata
            {
                FilePath = file.FullName,
                FileName = file.Name,
                Extention = file.Extension,
                FileSize = file.Length,
                Width = FindInt(directories, "Image Width"),
                Height = FindInt(directories, "Image Height"),
                CreateDate = file.CreationTime,
                ModifyDate = file.LastWriteTime,
                ImageDPIInfo = dpi > 0 ? dpi.ToString(CultureInfo.InvariantCulture) : string.Empty,
                Exif = new ExifMetadata
                {
                    Manufacturer = Describe(ifd0, ExifDirectoryBase.TagMake),
                    Model = Describe(ifd0, ExifDirectoryBase.TagModel),
                    Orientation = Describe(ifd0, ExifDirectoryBase.TagOrientation),
                    MaxApertureValue = Describe(sub, ExifDirectoryBase.TagMaxAperture),
                    FocalLength = Describe(sub, ExifDirectoryBase.TagFocalLength),
                    ShutterSpeed = Describe(sub, ExifDirectoryBase.TagExposureTime),
                    FNumber = Describe(sub, ExifDirectoryBase.TagFNumber),
                    ISOSpeedRatings = Describe(sub, ExifDirectoryBase.TagIsoEquivalent),
                    WhiteBalance = Describe(sub, ExifDirectoryBase.TagWhiteBalanceMode),
                    ExposureBias = Describe(sub, ExifDirectoryBase.TagExposureBias),
                    ExposureProgram = Describe(sub, ExifDirectoryBase.TagExposureProgram),
                    MeteringMode = Describe(sub, ExifDirectoryBase.TagMeteringMode),
                    Flash = Describe(sub, ExifDirectoryBase.TagFlash),
                    ColorSpace = Describe(sub, ExifDirectoryBase.TagColorSpace),
                    ScreenCaptureType = Describe(sub, ExifDirectoryBase.TagSceneCaptureType),
                    ExifVersion = Describe(sub, ExifDirectoryBase.TagExifVersion),
                    GPSAreaInformation = Describe(gps, GpsDirectory.TagAreaInformation),
                    GPSLatitude = location == null ? null : location.Latitude.ToString(CultureInfo.InvariantCulture),
                    GPSLongitude = location == null ? null : location.Longitude.ToString(CultureInfo.InvariantCulture),
                    GPSProcessingMethod = Describe(gps, GpsDirectory.TagProcessingMethod),
                    GPSVersionID = Describe(gps, GpsDirectory.TagVersionId)
                }
            };

            DateTime taken;
            if (sub != null && sub.TryGetDateTime(ExifDirectoryBase.TagDateTimeOriginal, out taken))
            {
                metadata.DatePictured = taken;
            }
            return true;
        }

        private static string Describe(Directory directory, int tagType)
        {
            return directory == null ? null : directory.GetDescription(tagType);
        }

        // The first tag of this name whose value is a number, in any of the file's directories.
        private static int FindInt(IEnumerable<Directory> directories, string tagName)
        {
            foreach (Directory directory in directories)
            {
                foreach (Tag tag in directory.Tags)
                {
                    int value;
                    if (tag.Name == tagName && directory.TryGetInt32(tag.Type, out value))
                    {
                        return value;
                    }
                }
            }
            return 0;
        }
    }
}

namespace Evvinor.Interface.Multimedia.Metadata
{
    public class ImageMetadata
    {
        public string FilePath { get; set; }
        public string FileName { get; set; }
        public string Extention { get; set; }
        public long FileSize { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ModifyDate { get; set; }
        public DateTime? DatePictured { get; set; }
        public string ImageDPIInfo { get; set; }
        public ExifMetadata Exif { get; set; }
    }

    /// <summary>EXIF and GPS tags as the text that describes them.</summary>
    public class ExifMetadata
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Orientation { get; set; }
        public string MaxApertureValue { get; set; }
        public string FocalLength { get; set; }
        public string ShutterSpeed { get; set; }
        public string FNumber { get; set; }
        public string ISOSpeedRatings { get; set; }
        public string WhiteBalance { get; set; }
        public string ExposureBias { get; set; }
        public string ExposureProgram { get; set; }
        public string MeteringMode { get; set; }
        public string Flash { get; set; }
        public string ColorSpace { get; set; }
        public string ScreenCaptureType { get; set; }
        public string ExifVersion { get; set; }
        public string GPSAreaInformation { get; set; }
        public string GPSLatitude { get; set; }
        public string GPSLongitude { get; set; }
        public string GPSProcessingMethod { get; set; }
        public string GPSVersionID { get; set; }
    }

    /// <summary>Metadata that an MTP device reports for one of its files.</summary>
    public interface IMetaDataInfo_
    {
        string SourcePath { get; }
    }
}
