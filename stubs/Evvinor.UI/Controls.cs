// Stand-in for the Evvinor.UI library's controls (Evvinor.UI.Controls): WPF list views that sort by
// a clicked column, select and group, and plain subclasses of WPF controls.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Evvinor.UI.Controls
{
    public enum ViewType : byte { List, Thumbnail }

    public enum SortKind { OneDepth }

    public class SortableListView : ListView
    {
        public struct SortMember
        {
            public ListSortDirection SortDirection;
            public string SortName;
            public SortKind SortLevel;
            public List<string> BaseSortList;
        }

        public delegate void SortChangedEventHandler(object sender, SortMember e);

        /// <summary>Raised when a column header was clicked and the list sorted by that column.</summary>
        public event SortChangedEventHandler SortChangedEvent;

        private SortMember _sortMember;

        public SortableListView()
        {
            AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(ColumnHeader_Click));
        }

        private void ColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
            Binding binding = header == null || header.Column == null ? null : header.Column.DisplayMemberBinding as Binding;
            if (binding == null)
            {
                return;
            }

            SortMember member = _sortMember;
            string name = binding.Path.Path;
            member.SortDirection = member.SortName == name && member.SortDirection == ListSortDirection.Ascending
                ? ListSortDirection.Descending : ListSortDirection.Ascending;
            member.SortName = name;
            Sort(member, this);

            if (SortChangedEvent != null)
            {
                SortChangedEvent(this, member);
            }
        }

        public void Sort(SortMember member, ListView listView)
        {
            _sortMember = member;
            using (listView.Items.DeferRefresh())
            {
                listView.Items.SortDescriptions.Clear();
                if (!string.IsNullOrEmpty(member.SortName))
                {
                    listView.Items.SortDescriptions.Add(new SortDescription(member.SortName, member.SortDirection));
                }
            }
        }
    }

    public class MultiDragListView : SortableListView
    {
        public static readonly RoutedEvent ApplyGroupingStyleEvent = EventManager.RegisterRoutedEvent(
            "ApplyGroupingStyle", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MultiDragListView));

        public static readonly DependencyProperty CurrentViewTypeProperty = DependencyProperty.Register(
            "CurrentViewType", typeof(ViewType), typeof(MultiDragListView),
            new PropertyMetadata(ViewType.List, (o, e) => ((MultiDragListView)o).RaiseEvent(new RoutedEventArgs(ApplyGroupingStyleEvent))));

        /// <summary>Raised when CurrentViewType changes, so that the owner applies the matching style.</summary>
        public event RoutedEventHandler ApplyGroupingStyle
        {
            add { AddHandler(ApplyGroupingStyleEvent, value); }
            remove { RemoveHandler(ApplyGroupingStyleEvent, value); }
        }

        public ViewType CurrentViewType
        {
            get { return (ViewType)GetValue(CurrentViewTypeProperty); }
            set { SetValue(CurrentViewTypeProperty, value); }
        }

        public bool IsGroupViewSupported { get; set; }

        /// <summary>Adds the items to the selection, whatever the keys held.</summary>
        public void SetSelectedItemsByForce(IEnumerable items)
        {
            foreach (object item in items)
            {
                if (!SelectedItems.Contains(item))
                {
                    SelectedItems.Add(item);
                }
            }
        }

        /// <summary>The host's version adds a drag adorner to the group tiles; this stand-in has no drag out of the list.</summary>
        public void CreateGroupTilePanelDragAdorner()
        {
        }

        public ScrollViewer GetScrollViewer()
        {
            DependencyObject element = this;
            while (element != null && !(element is ScrollViewer))
            {
                element = VisualTreeHelper.GetChildrenCount(element) > 0 ? VisualTreeHelper.GetChild(element, 0) : null;
            }
            return element as ScrollViewer;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultiDragListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MultiDragListViewItem;
        }
    }

    public class MultiDragListViewItem : ListViewItem
    {
        /// <summary>An item is checked when it is selected.</summary>
        public bool IsItemChecked
        {
            get { return IsSelected; }
            set { IsSelected = value; }
        }
    }

    public class MinMaxWidthSupportGridViewColumn : GridViewColumn
    {
        static MinMaxWidthSupportGridViewColumn()
        {
            WidthProperty.OverrideMetadata(typeof(MinMaxWidthSupportGridViewColumn),
                new FrameworkPropertyMetadata(double.NaN, null, CoerceWidth));
        }

        public MinMaxWidthSupportGridViewColumn()
        {
            MaxWidth = double.PositiveInfinity;
        }

        public double MinWidth { get; set; }
        public double MaxWidth { get; set; }

        private static object CoerceWidth(DependencyObject o, object value)
        {
            MinMaxWidthSupportGridViewColumn column = (MinMaxWidthSupportGridViewColumn)o;
            double width = (double)value;
            return double.IsNaN(width) ? width : System.Math.Max(column.MinWidth, System.Math.Min(column.MaxWidth, width));
        }
    }

    public class SortableGridViewColumn : MinMaxWidthSupportGridViewColumn
    {
        /// <summary>The column's name, as the header shows it.</summary>
        public string HeaderInfo { get; set; }
    }

    public class SearchTextBox : TextBox
    {
    }

    public class Loading : ProgressBar
    {
        public Loading()
        {
            IsIndeterminate = true;
        }
    }

    public class ImageButton : Button
    {
    }

    public class SlideScrollView : ScrollViewer
    {
    }
}
