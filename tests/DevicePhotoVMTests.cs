/*
 * Exercises the photo view model against temporary device storage folders. Each test builds a
 * DeviceFolders with one or two storages and copies sample images into them with Put. It then
 * connects to get a DevicePhotoVM and checks the rows of its ItemsTable through the default view,
 * so filtering by storage and search text shows up in what ShownNames returns. Add, delete and
 * save calls are checked both on disk and in the list. The settings test writes the shared
 * application settings and restores them in finally.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using Evvinor.Interface.Device;
using Evvinor.Plugin.DeviceCommonLib;
using Evvinor.UI.Controls;
using Xunit;

namespace Evvinor.Plugin.DevicePhoto.Tests
{
    public class DevicePhotoVMTests
    {
        /// <summary>
        /// Reads names through DefaultView rather than the table's Rows, so only rows passing the
        /// current storage and search filters count; sorting keeps the assertions independent of
        /// scan order.
        /// </summary>
        private static string[] ShownNames(DevicePhotoVM vm)
        {
            return vm.ItemsTable.DefaultView.Cast<DataRowView>().Select(row => row["FileName"].ToString()).OrderBy(name => name).ToArray();
        }

        /// <summary>
        /// Returns the visible rows whose FileName is one of names, as the selection list that the
        /// commands and the delete and save methods take; names matching no visible row give an
        /// empty list.
        /// </summary>
        private static IList Rows(DevicePhotoVM vm, params string[] names)
        {
            return vm.ItemsTable.DefaultView.Cast<DataRowView>().Where(row => names.Contains(row["FileName"].ToString())).ToList();
        }

        [Fact]
        public void ConnectingListsTheImagesOfEveryStorage()
        {
            using (DeviceFolders device = new DeviceFolders(2))
            {
                // Put copies a sample file into a folder under a new name and returns the full
                // path, which is compared with FilePath below.
                string tagged = device.Put("tagged.jpg", device.Storages[0], "tagged.jpg");
                // A non-image file in the storage, which the list is expected to leave out.
                File.WriteAllText(Path.Combine(device.Storages[0], "notes.txt"), "not a photo");
                // A subfolder of the second storage, checking that the scan reaches nested folders
                // and records the folder as GroupingPath.
                string album = Path.Combine(device.Storages[1], "Album");
                device.Put("plain.jpg", album, "plain.jpg");

                DevicePhotoVM vm = device.Connect(ConnectionMode.USB);

                Assert.Equal(ConnectionMode.USB, vm.getConMode());
                Assert.True(vm.UIUpdate);
                Assert.Equal(new[] { "plain.jpg", "tagged.jpg" }, ShownNames(vm));

                DataRowView first = (DataRowView)Rows(vm, "tagged.jpg")[0];
                Assert.Equal(tagged, first["FilePath"]);
                // Values expected from the tagged sample: 999 bytes, 40 by 30 pixels, 72 dpi and a
                // recorded taken date.
                Assert.Equal(999L, first["FileSize"]);
                Assert.Equal("40 X 30", first["Resolution"]);
                Assert.Equal("72dpi", first["ImageDimmension"]);
                Assert.Equal(new DateTime(2024, 5, 17, 10, 30, 0), first["DatePictured"]);
                // With a taken date present, ShootingDate mirrors DatePictured, while DateModified
                // comes from the file system.
                Assert.Equal(first["DatePictured"], first["ShootingDate"]);
                Assert.Equal(File.GetLastWriteTime(tagged), first["DateModified"]);
                // The first storage is labelled Internal and the second Internal_2.
                Assert.Equal("Internal", first["EMemoryType"]);

                DataRowView second = (DataRowView)Rows(vm, "plain.jpg")[0];
                // The plain sample has no taken date, so the column holds DBNull rather than a
                // fallback value.
                Assert.Equal(DBNull.Value, second["DatePictured"]);
                Assert.Equal(album, second["GroupingPath"]);
                Assert.Equal("Internal_2", second["EMemoryType"]);
            }
        }

        [Fact]
        public void StorageAndSearchTextFilterTogether()
        {
            using (DeviceFolders device = new DeviceFolders(2))
            {
                device.Put("plain.jpg", device.Storages[0], "beach.jpg");
                device.Put("plain.jpg", device.Storages[1], "beach 2.jpg");
                device.Put("plain.jpg", device.Storages[1], "Joe's [best] 100%.jpg");
                DevicePhotoVM vm = device.Connect(ConnectionMode.USB);

                // Internal_2 limits the view to the second storage, hiding beach.jpg.
                vm.UseViewEMemoryType = EMemoryType.Internal_2;
                Assert.Equal(new[] { "beach 2.jpg", "Joe's [best] 100%.jpg" }, ShownNames(vm));

                // Search matching ignores case, so BEACH matches beach 2.jpg.
                vm.SearchText = "BEACH";
                Assert.Equal(new[] { "beach 2.jpg" }, ShownNames(vm));

                // The apostrophe, brackets and percent sign must match literally rather than act
                // as filter syntax or wildcards.
                vm.SearchText = "'s [best] 100%";
                Assert.Equal(new[] { "Joe's [best] 100%.jpg" }, ShownNames(vm));

                // Both filters apply together: the first storage holds beach.jpg but not this
                // search text, so nothing shows.
                vm.UseViewEMemoryType = EMemoryType.Internal;
                Assert.Empty(ShownNames(vm));

                // Clearing the search and choosing Total shows all three files again.
                vm.SearchText = "";
                vm.UseViewEMemoryType = EMemoryType.Total;
                Assert.Equal(3, ShownNames(vm).Length);
            }
        }

        [Fact]
        public void AddCopiesIntoTheStorageShownAndListsThePhoto()
        {
            using (DeviceFolders device = new DeviceFolders(2))
            {
                string outside = device.Put("tagged.jpg", Path.Combine(device.Root, "pc"), "new.jpg");
                string other = device.Put("small.png", Path.Combine(device.Root, "pc"), "other.png");
                DevicePhotoVM vm = device.Connect(ConnectionMode.USB);

                // Added files go to the storage currently viewed, here the second one.
                vm.UseViewEMemoryType = EMemoryType.Internal_2;
                vm.AddFiles(new[] { outside });

                Assert.True(File.Exists(Path.Combine(device.Storages[1], "new.jpg")));
                Assert.Equal(new[] { "new.jpg" }, ShownNames(vm));
                // AddFileFinished is expected to be true once AddFiles returns.
                Assert.True(vm.AddFileFinished);

                // With Total selected no single storage is shown, and the added file is expected
                // in the first storage, tagged Internal.
                vm.UseViewEMemoryType = EMemoryType.Total;
                vm.AddFiles(new[] { other });

                Assert.True(File.Exists(Path.Combine(device.Storages[0], "other.png")));
                Assert.Equal("Internal", ((DataRowView)Rows(vm, "other.png")[0])["EMemoryType"]);
            }
        }

        [Fact]
        public void DeleteRemovesThePhotosFromTheDeviceAndTheList()
        {
            using (DeviceFolders device = new DeviceFolders(1))
            {
                string a = device.Put("plain.jpg", device.Storages[0], "a.jpg");
                string b = device.Put("plain.jpg", device.Storages[0], "b.jpg");
                device.Put("plain.jpg", device.Storages[0], "c.jpg");
                DevicePhotoVM vm = device.Connect(ConnectionMode.USB);

                // Rows are picked before deletion; both files and their rows must go while c.jpg
                // stays.
                vm.DeletePhotos(Rows(vm, "a.jpg", "b.jpg"));

                Assert.False(File.Exists(a));
                Assert.False(File.Exists(b));
                Assert.Equal(new[] { "c.jpg" }, ShownNames(vm));
            }
        }

        [Fact]
        public void SaveCopiesThePhotosIntoTheFolder()
        {
            using (DeviceFolders device = new DeviceFolders(1))
            {
                device.Put("tagged.jpg", device.Storages[0], "a.jpg");
                device.Put("plain.jpg", device.Storages[0], "b.jpg");
                DevicePhotoVM vm = device.Connect(ConnectionMode.USB);
                // The target folder lies outside the storages.
                string folder = Directory.CreateDirectory(Path.Combine(device.Root, "saved")).FullName;

                vm.SavePhotos(Rows(vm, "a.jpg"), folder);

                // Only the selected row is copied, at the tagged sample's 999 bytes, and the list
                // itself keeps both photos.
                Assert.Equal(999, new FileInfo(Path.Combine(folder, "a.jpg")).Length);
                Assert.False(File.Exists(Path.Combine(folder, "b.jpg")));
                Assert.Equal(2, ShownNames(vm).Length);
            }
        }

        [Fact]
        public void PhotoCommandsNeedASelectedPhoto()
        {
            using (DeviceFolders device = new DeviceFolders(1))
            {
                device.Put("plain.jpg", device.Storages[0], "a.jpg");
                DevicePhotoVM vm = device.Connect(ConnectionMode.USB);

                // Each photo command must be disabled for an empty selection and enabled for a
                // one-row selection.
                foreach (var command in new[] { vm.OpenCommand, vm.InformationCommand, vm.SaveCommand, vm.DeleteCommand })
                {
                    Assert.False(command.CanExecute(new ArrayList()));
                    Assert.True(command.CanExecute(Rows(vm, "a.jpg")));
                }
            }
        }

        [Fact]
        public void ViewTypeAndGroupingAreKeptInSettings()
        {
            // Settings.Default is shared by the process and persisted, so the old values are
            // captured here and written back in finally.
            Properties.Settings settings = Properties.Settings.Default;
            int viewType = settings.PhotoListViewType;
            int grouping = settings.PhotoThumbnailType;
            try
            {
                using (DeviceFolders device = new DeviceFolders(1))
                {
                    DevicePhotoVM vm = device.Connect(ConnectionMode.USB);

                    vm.ViewTypeCommand.Execute(ViewType.Thumbnail);
                    vm.GroupingCommand.Execute(PhotoGroupingKind.Folder);

                    Assert.Equal((int)ViewType.Thumbnail, settings.PhotoListViewType);
                    Assert.Equal((int)PhotoGroupingKind.Folder, settings.PhotoThumbnailType);

                    // A second connection reads the saved values back, showing the choices carry
                    // over to new view models.
                    DevicePhotoVM next = device.Connect(ConnectionMode.USB);
                    Assert.Equal(ViewType.Thumbnail, next.PhotoViewType);
                    Assert.Equal(PhotoGroupingKind.Folder, next.GroupingType);
                }
            }
            finally
            {
                settings.PhotoListViewType = viewType;
                settings.PhotoThumbnailType = grouping;
                settings.Save();
            }
        }
    }
}
