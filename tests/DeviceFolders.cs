using System;
using System.IO;
using System.Linq;
using Evvinor.Interface.Device;
using Evvinor.Interface.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evvinor.Plugin.DevicePhoto.Tests
{
    /// <summary>A phone's storages as temporary folders, and the plug-in connected to them as the host connects it.</summary>
    internal sealed class DeviceFolders : IDisposable
    {
        public DeviceFolders(int storageCount)
        {
            // A new folder name for each instance keeps tests from seeing each other's files, and
            // Dispose removes the whole tree.
            Root = Path.Combine(Path.GetTempPath(), "devicephoto-" + Guid.NewGuid().ToString("N"));
            Storages = Enumerable.Range(1, storageCount)
                .Select(i => Directory.CreateDirectory(Path.Combine(Root, "storage" + i)).FullName)
                .ToArray();
            Plugin = new DevicePhotoPlugin(new PluginHost());
        }

        public string Root { get; private set; }
        public string[] Storages { get; private set; }
        public DevicePhotoPlugin Plugin { get; private set; }

        /// <summary>Copies a file of tests/data into the folder, under the name given.</summary>
        public string Put(string dataFile, string folder, string name)
        {
            Directory.CreateDirectory(folder);
            string target = Path.Combine(folder, name);
            // Data files are read from a data folder beside the test assembly. File.Copy throws if
            // the target exists, so a name can be put only once per folder.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", dataFile), target);
            return target;
        }

        public DevicePhotoVM Connect(ConnectionMode connectionMode)
        {
            return new DevicePhotoVM(Plugin, connectionMode, Storages);
        }

        public void Dispose()
        {
            // Deleting recursively also removes folders made under Root beside the storages, such
            // as pc and saved.
            Directory.Delete(Root, true);
        }
    }
}
