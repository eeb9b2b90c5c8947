/*
 * Checks the summary shown for several selected photos. ListedPhotos puts three samples on one
 * storage and returns the view rows together with the table. Each test builds a
 * PhotoInfoViewMultiVM from those rows, sometimes after editing FileSize in the table, then reads
 * the FileCount, FileType and FileSize text.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using Evvinor.Interface.Device;
using Evvinor.Plugin.DevicePhoto.Popup;
using Xunit;

namespace Evvinor.Plugin.DevicePhoto.Tests
{
    public class PhotoInfoViewMultiVMTests
    {
        private static IList ListedPhotos(DeviceFolders device, out DataTable table)
        {
            device.Put("tagged.jpg", device.Storages[0], "a.jpg");
            device.Put("plain.jpg", device.Storages[0], "b.jpg");
            device.Put("small.png", device.Storages[0], "c.png");
            // The table is handed back so tests can change cells, and the returned DataRowView
            // objects read through to the changed rows.
            table = device.Connect(ConnectionMode.USB).ItemsTable;
            return table.DefaultView.Cast<DataRowView>().ToList();
        }

        [Fact]
        public void SeveralPhotosShowTheirCountTypesAndTotalSize()
        {
            using (DeviceFolders device = new DeviceFolders(1))
            {
                DataTable table;
                IList photos = ListedPhotos(device, out table);

                PhotoInfoViewMultiVM vm = new PhotoInfoViewMultiVM(photos);

                Assert.Equal("3 files", vm.FileCount);
                // Extensions are upper-cased and listed once, so the two jpg files give a single
                // JPG.
                Assert.Equal("JPG, PNG", vm.FileType);
                // Sizes are summed and scaled: the three samples total about 1690 bytes, and 1690
                // / 1024 shows as 1.65 KB.
                Assert.Equal("1.65 KB", vm.FileSize);
            }
        }

        [Theory]
        [InlineData(1000, "1000 B")]
        [InlineData(1536, "1.5 KB")]
        [InlineData(3 * 1048576, "3 MB")]
        public void TotalSizeStepsFromBytesToKilobytesToMegabytes(long size, string expected)
        {
            using (DeviceFolders device = new DeviceFolders(1))
            {
                DataTable table;
                IList photos = ListedPhotos(device, out table);
                // Only the first row's size is set and only that row is passed on: 1000 stays in
                // bytes, 1536 / 1024 gives 1.5 KB, and 3145728 / 1048576 gives 3 MB with no
                // trailing zeros.
                table.Rows[0]["FileSize"] = size;

                PhotoInfoViewMultiVM vm = new PhotoInfoViewMultiVM(photos.Cast<DataRowView>().Take(1).ToList());

                Assert.Equal(expected, vm.FileSize);
            }
        }

        [Fact]
        public void AnEmptyFileSizeCountsAsZero()
        {
            using (DeviceFolders device = new DeviceFolders(1))
            {
                DataTable table;
                IList photos = ListedPhotos(device, out table);
                foreach (DataRow row in table.Rows)
                {
                    // Every size is emptied, and a DBNull size must add nothing instead of
                    // failing.
                    row["FileSize"] = DBNull.Value;
                }

                Assert.Equal("0 B", new PhotoInfoViewMultiVM(photos).FileSize);
            }
        }
    }
}
