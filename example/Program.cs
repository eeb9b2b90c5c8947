using System;
using System.Windows;
using Evvinor.Interface.Device;
using Evvinor.Interface.Framework;

namespace Evvinor.Plugin.DevicePhoto.Example
{
    /// <summary>
    /// The host's part: connects a device in USB mode whose storages are the folders named on the
    /// command line (Internal memory 1, 2, 3, External memory) and shows the plug-in's view in a window.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Evvinor.Plugin.DevicePhoto.Example FOLDER [FOLDER ...]");
                return 2;
            }

            Application application = new Application();
            DevicePhotoPlugin plugin = new DevicePhotoPlugin(new PluginHost());
            Window window = new Window();
            window.Title = "Evvinor - Photos";
            window.Width = 1200;
            window.Height = 800;
            window.Content = plugin.Connect(ConnectionMode.USB, args);
            return application.Run(window);
        }
    }
}
