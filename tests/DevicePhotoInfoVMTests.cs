using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using Evvinor.Interface.Device;
using Xunit;

namespace Evvinor.Plugin.DevicePhoto.Tests
{
    public class DevicePhotoInfoVMTests
    {
        /// <summary>
        /// Builds the info view model as the host does, with every listed row selected; change
        /// edits the first row before the model reads it.
        /// </summary>
        private static DevicePhotoInfoVM Information(DeviceFolders device, ConnectionMode mode, Action<DataRowView> change)
        {
            DevicePhotoVM vm = device.Connect(mode);
            IList selected = vm.ItemsTable.DefaultView.Cast<DataRowView>().ToList();
            if (change != null)
            {
                change((DataRowView)selected[0]);
            }
            return new DevicePhotoInfoVM(device.Plugin, vm.ItemsTable, selected, vm.getConMode());
        }

        [Fact]
        public void APhotoShowsItsFileExifAndLocation()
        {
            using (DeviceFolders device = new DeviceFolders(1))
            {
                string file = device.Put("tagged.jpg", device.Storages[0], "tagged.jpg");

                DevicePhotoInfoVM info = Information(device, ConnectionMode.USB, null);

                Assert.True(info.IsBasic);
                Assert.Equal("tagged.jpg", info.FileName);
                Assert.Equal(device.Storages[0], info.FilePath);
                Assert.Equal("Image", info.MediaType);
                // At 999 bytes the size stays below a kilobyte, so it shows in bytes.
                Assert.Equal("999 B", info.FileSize);
                Assert.Equal("40 X 30", info.ImageSize);
                Assert.Equal("72dpi", info.ImageDimmension);
                // Dates are compared through ToString(), so the expected text follows the culture
                // of the machine running the test.
                Assert.Equal(File.GetLastWriteTime(file).ToString(), info.DateModified);
                Assert.Equal(new DateTime(2024, 5, 17, 10, 30, 0).ToString(), info.DatePictured);

                Assert.True(info.IsExif);
                Assert.Equal(new[] { "Evvinor", "EV-1", "Top, left side (Horizontal / normal)", "f/2.8", "4.2 mm", "0.01 sec", "f/2.8", "100",
                                     "Auto white balance", "0 EV", "Program normal", "Multi-segment", "Flash did not fire", "sRGB", "Standard", "2.32" },
                             new[] { info.Manufacturer, info.Model, info.Orientation, info.MaxApertureValue, info.FocalLength, info.ShutterSpeed,
                                     info.Aperture, info.ISOSpeed, info.WhiteBalance, info.ExposureCompensation, info.ExposureProgram,
                                     info.Photometry, info.Flash, info.ColorSpace, info.CaptureType, info.ExifVersion });

                Assert.True(info.IsLocation);
                Assert.Equal(new[] { "Seoul", "-37.5", "127.25", "GPS", "2.300" },
                             new[] { info.Location, info.Latitude, info.Longitude, info.GPSBasis, info.GPSTagVersion });
            }
        }

        [Fact]
        public void APhotoWithoutTagsHasNoExifAndNoLocation()
        {
            using (DeviceFolders device = new DeviceFolders(1))
            {
                device.Put("plain.jpg", device.Storages[0], "plain.jpg");

                DevicePhotoInfoVM info = Information(device, ConnectionMode.wifi, null);

                Assert.True(info.IsBasic);
                Assert.Equal("40 X 30", info.ImageSize);
                // A photo with no taken date gives an empty string here, while the missing Exif
                // and location values stay null.
                Assert.Equal(string.Empty, info.DatePictured);
                Assert.False(info.IsExif);
                Assert.False(info.IsLocation);
                Assert.Null(info.Model);
                Assert.Null(info.Latitude);
            }
        }

        [Fact]
        public void AnMtpPhotoShowsTheValuesOfItsRow()
        {
            using (DeviceFolders device = new DeviceFolders(1))
            {
                device.Put("tagged.jpg", device.Storages[0], "tagged.jpg");

                // In USBMTP mode the values come from the row rather than the file: 3 × 1048576
                // bytes shows as 3 MB, a Width of 0 gives an empty ImageSize, and the dpi is the
                // row's value.
                DevicePhotoInfoVM info = Information(device, ConnectionMode.USBMTP, row =>
                {
                    row["FileSize"] = 3 * 1048576L;
                    row["Width"] = 0;
                    row["ImageDimmension"] = "300dpi";
                });

                Assert.True(info.IsBasic);
                Assert.Equal("tagged.jpg", info.FileName);
                Assert.Equal(device.Storages[0], info.FilePath);
                Assert.Equal("Image", info.MediaType);
                Assert.Equal("3 MB", info.FileSize);
                Assert.Equal(string.Empty, info.ImageSize);
                Assert.Equal("300dpi", info.ImageDimmension);
                Assert.Equal(new DateTime(2024, 5, 17, 10, 30, 0).ToString(), info.DatePictured);
                // Exif stays hidden in this mode even though tagged.jpg carries tags.
                Assert.False(info.IsExif);
            }
        }
    }
}
