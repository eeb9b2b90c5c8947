/*
 * Six grouping choices for photos: none, year, month, day, tag, folder.
 */
namespace Evvinor.Plugin.DevicePhoto
{
    public enum PhotoGroupingKind { None, Year, Month, Day, Tag, Folder }
}
