// Stand-in for the Evvinor.UI library's grouping converters (Evvinor.UI.Util): the name of the group
// that a photo falls in, by the day, month or year it was taken, or by its folder.
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace Evvinor.UI.Util
{
    public abstract class GroupingConverter : IValueConverter
    {
        protected abstract string GroupName(object value);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return GroupName(value) ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public abstract class DateGroupingConverter : GroupingConverter
    {
        private readonly string _format;

        protected DateGroupingConverter(string format)
        {
            _format = format;
        }

        protected override string GroupName(object value)
        {
            return value is DateTime ? ((DateTime)value).ToString(_format) : null;
        }
    }

    public class GroupingTypeToDayConverter : DateGroupingConverter
    {
        public GroupingTypeToDayConverter() : base("yyyy-MM-dd") { }
    }

    public class GroupingTypeToMonthConverter : DateGroupingConverter
    {
        public GroupingTypeToMonthConverter() : base("yyyy-MM") { }
    }

    public class GroupingTypeToYearConverter : DateGroupingConverter
    {
        public GroupingTypeToYearConverter() : base("yyyy") { }
    }

    public class GroupingTypeToFolderConverter : GroupingConverter
    {
        protected override string GroupName(object value)
        {
            string path = value as string;
            return string.IsNullOrEmpty(path) ? null : Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar));
        }
    }
}
