using Evvinor.Interface.Device;
using Evvinor.Interface.Framework;

namespace Evvinor.Plugin.DevicePhoto
{
    /// <summary>
    /// The photo plug-in as the host creates it: the host connects a device and places the view that it gets in its window.
    /// </summary>
    public class DevicePhotoPlugin
    {
        public DevicePhotoPlugin(PluginHost pluginHost)
        {
            this.PluginHost = pluginHost;
        }

        public PluginHost PluginHost { get; private set; }

        /// <summary>
        /// Connects a device: its connection mode and its storage folders, in EMemoryType order
        /// (Internal memory 1, 2, 3, External memory). Answers the photo list's view.
        /// </summary>
        public DevicePhotoView Connect(ConnectionMode connectionMode, string[] storageFolders)
        {
            DevicePhotoView view = new DevicePhotoView();
            view.DataContext = new DevicePhotoVM(this, connectionMode, storageFolders);
            view.Unloaded += (sender, e) => view.SaveDevicePhotoSortMember();
            return view;
        }
    }
}
