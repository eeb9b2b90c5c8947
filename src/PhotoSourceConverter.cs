using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Evvinor.Plugin.DevicePhoto
{
    /// <summary>
    /// A photo's path as a picture read at once, so that its file stays free to be deleted; the parameter,
    /// when given, is the width in pixels to decode it to.
    /// </summary>
    public class PhotoSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string path = value as string;
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(path);
            image.CacheOption = BitmapCacheOption.OnLoad;
            if (parameter != null)
            {
                image.DecodePixelWidth = System.Convert.ToInt32(parameter, CultureInfo.InvariantCulture);
            }
            image.EndInit();
            image.Freeze();
            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
