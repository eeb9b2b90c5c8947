// Stand-in for the Evvinor.Locale library: the English texts that the plug-in shows.
namespace Evvinor.Locale.Resources
{
    public static class Res
    {
        public static string MNU_Image { get { return "Image"; } }
        public static string MNU_FileName { get { return "File name"; } }
        public static string MNU_Resolution { get { return "Resolution"; } }
        public static string MNU_ShootingDate { get { return "Date taken"; } }
        public static string MNU_EditDate { get { return "Date modified"; } }
        public static string MNU_CreateDate { get { return "Date created"; } }
        public static string MNU_FileSize { get { return "Size"; } }
        public static string MNU_Rating { get { return "Rating"; } }
        public static string MSG_Tag { get { return "Tag"; } }
        public static string MNU_FileFormat { get { return "File format"; } }
        public static string MNU_CameraModel { get { return "Camera model"; } }
        public static string MNU_TotalCount { get { return "{0} files"; } }
    }
}
