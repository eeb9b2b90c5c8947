/*
 * Code-behind for a WPF user control that lists a device's photos either as sortable columns or as
 * grouped thumbnails. The first Loaded derives a connection mode, builds the columns from saved
 * settings and binds five dependency properties TwoWay to view-model properties, whose change
 * callbacks regroup, refocus, refresh or resync radio buttons. Column order, column widths and the
 * list sort live in the plugin's user settings, with headers stored as resource-key strings that
 * GetHeaders turns into localized text and GetResourceName turns back. In thumbnail mode one
 * CollectionViewSource is regrouped by date or folder, and group-header check boxes follow the
 * list selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections;
using Evvinor.Plugin.DeviceCommonLib;
using Evvinor.Interface.Util;
using Evvinor.UI.Util;
using Evvinor.Interface.Device;
using System.Windows.Data;
using Evvinor.UI.Controls;
using System.Windows.Threading;

namespace Evvinor.Plugin.DevicePhoto
{
	/// <summary>
	/// DevicePhotoView.xaml에 대한 상호 작용 논리
	/// </summary> 
	public partial class DevicePhotoView : UserControl
	{
		/// <summary>
		/// Grouping used in thumbnail mode. It is bound TwoWay to the view model's GroupingType on
		/// first load and then seeded from the saved PhotoThumbnailType setting; every change
		/// regroups the shared CollectionViewSource.
		/// </summary>
		public static readonly DependencyProperty GroupingTypeProperty = DependencyProperty.Register(
						"GroupingType",
						typeof(PhotoGroupingKind),
						typeof(DevicePhotoView),
						new PropertyMetadata(PhotoGroupingKind.None, OnGroupingTypeChanged));

		/// <summary>
		/// Regrouping is delegated to ChangeGroupDescription, which does nothing unless the list
		/// currently shows thumbnails.
		/// </summary>
		private static void OnGroupingTypeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			if (o is DevicePhotoView view)
			{
				view.ChangeGroupDescription();
			}
		}

		public PhotoGroupingKind GroupingType
		{
			get { return (PhotoGroupingKind)GetValue(GroupingTypeProperty); }
			set { SetValue(GroupingTypeProperty, value); }
		}

		/// <summary>
		/// One-shot signal bound TwoWay to the view model's AddFileFinished. Only a change to true
		/// does anything; the callback then puts keyboard focus back on the list.
		/// </summary>
		public static readonly DependencyProperty PhotoAddFinishProperty = DependencyProperty.Register(
						"PhotoAddFinish",
						typeof(bool),
						typeof(DevicePhotoView),
						new PropertyMetadata(false, PhotoAddFinishPropertyChanged));

		private static void PhotoAddFinishPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			if (o is DevicePhotoView view)
			{
				if (view.PhotoAddFinish == true)
				{
					// Resetting to false before focusing writes false back through the TwoWay
					// binding, so the next true from the view model is again a change and fires
					// the callback. The reset re-enters this callback with false, which falls
					// through harmlessly.
					view.PhotoAddFinish = false;
					view.ui_listview.Focus();
				}
			}
		}

		public bool PhotoAddFinish
		{
			get { return (bool)GetValue(PhotoAddFinishProperty); }
			set { SetValue(PhotoAddFinishProperty, value); }
		}

		public GridView UsedGridView { get; set; }

		/// <summary>
		/// Decides the column layout. MTP has no image column in GetHeaders and
		/// InitializeColumn_Click, gets wider default widths in Autorow_Click and uses its own
		/// insert offsets in AddListViewColumn.
		/// </summary>
		public ConnectionMode connType;

		/// <summary>
		/// Threshold in device-independent pixels. The zoom slider panel is shown only when more
		/// free width than this is left beside it.
		/// </summary>
		private double Savescale_sliderWidth = 203;
		private double SavebrdTabAreaWidth;
		private double SaveTabAreardbGridWidth;
		private double EmptyArea;
		/// <summary>
		/// Columns taken out of the grid view but kept alive, so the header context menu can put
		/// them back with their settings intact.
		/// </summary>
		private List<SortableGridViewColumn> columnList = new List<SortableGridViewColumn>();
		/// <summary>
		/// Position of the column whose header was right-clicked, set when the header menu opens
		/// and used as the insertion point when a column is re-added.
		/// </summary>
		private int currentHederIndex = 0;
		/// <summary>
		/// When true, the image column is removed once the list view has loaded.
		/// </summary>
		public bool bConMode = false;
		/// <summary>
		/// When true, ChangeListType ignores the requested kind and always uses the list layout.
		/// </summary>
		private bool bMobileMode = false;
		/// <summary>
		/// Guards the one-time setup in DevicePhotoView_Loaded, because Loaded fires again each
		/// time the control re-enters the visual tree.
		/// </summary>
		private bool isLoaded = false;
		public System.Windows.Media.Brush BasicBackground;

		/// <summary>
		/// Sort applied to the list layout. The constructor restores it from settings,
		/// SortChangedEvent replaces it while in list mode, and SaveDevicePhotoSortMember persists
		/// it.
		/// </summary>
		private SortableListView.SortMember ListSortType;
		/// <summary>
		/// Offset added when reading saved column widths: 1 for MTP, SmartSwitch and unrecognised
		/// modes, 0 for MSC; it stays 0 when there is no DevicePhotoVM.
		/// </summary>
		public int nISMTPIndex;

		public DevicePhotoView()
		{
			InitializeComponent();

			// Property names the sortable list may sort by, handed to the sort member below.
			List<string> baseList = new List<string>() { "FileName", "DateModified", "Width", "FileSize" };

			// The saved list holds the direction text at [0] and the sort name at [1], the same
			// order SaveDevicePhotoSortMember writes. Missing values fall back to Ascending and
			// FileName.
			if (Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.DevicePhotoSortedItemListTemp != null)
			{
				if (Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.DevicePhotoSortedItemListTemp[0] != null)
				{
					// Any stored text other than exactly "Ascending" is read as Descending.
					if (Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.DevicePhotoSortedItemListTemp[0].ToString() == "Ascending")
						ListSortType.SortDirection = ListSortDirection.Ascending;
					else
						ListSortType.SortDirection = ListSortDirection.Descending;
				}
				else
					ListSortType.SortDirection = ListSortDirection.Ascending;
				if (Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.DevicePhotoSortedItemListTemp[1] != null)
					ListSortType.SortName = Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.DevicePhotoSortedItemListTemp[1].ToString();
				else
					ListSortType.SortName = "FileName";
			}
			else
			{
				ListSortType.SortDirection = ListSortDirection.Ascending;
				ListSortType.SortName = "FileName";
			}

			// Only one sort level is used; the sort name alone picks the key.
			ListSortType.SortLevel = SortKind.OneDepth;
			ListSortType.BaseSortList = baseList;

			// Event handlers on the list are attached on every Loaded and detached on every
			// Unloaded, so a control that is reloaded never ends up with doubled handlers.
			this.Loaded += DevicePhotoView_Loaded;
			this.Unloaded += DevicePhotoView_Unloaded;
		}

		/// <summary>
		/// Persists the current list sort as two strings, direction first and then sort name, so
		/// the constructor can read them back by position. An existing list is cleared rather than
		/// appended to, and Save writes the settings to disk immediately.
		/// </summary>
		public void SaveDevicePhotoSortMember()
		{
			if (Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.DevicePhotoSortedItemListTemp == null)
			{
				Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.DevicePhotoSortedItemListTemp = new ArrayList();
			}
			else
			{
				Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.DevicePhotoSortedItemListTemp.Clear();
			}

			Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.DevicePhotoSortedItemListTemp.Add(ListSortType.SortDirection.ToString());
			Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.DevicePhotoSortedItemListTemp.Add(ListSortType.SortName);
			Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.Save();
		}

		/// <summary>
		/// Subscribes the list's current-item, layout, mouse-up and selection events. Each
		/// subscription here must have a matching removal in RemoveEventHandler.
		/// </summary>
		private void AddEventHandler()
		{
			this.ui_listview.Items.CurrentChanged += Items_CurrentChanged;
			this.ui_listview.LayoutUpdated += ui_listview_LayoutUpdated;
			this.ui_listview.PreviewMouseUp += ListView_PreviewMouseUp;
			this.ui_listview.SelectionChanged += ListView_SelectionChanged;
		}

		private void RemoveEventHandler()
		{
			this.ui_listview.Items.CurrentChanged -= Items_CurrentChanged;
			this.ui_listview.LayoutUpdated -= ui_listview_LayoutUpdated;
			this.ui_listview.PreviewMouseUp -= ListView_PreviewMouseUp;
			this.ui_listview.SelectionChanged -= ListView_SelectionChanged;
		}

		private void DevicePhotoView_Unloaded(object sender, EventArgs e)
		{
			RemoveEventHandler();
		}

		/// <summary>
		/// First-time setup runs once and has to follow a set order: derive connType, build columns
		/// that depend on it, bind the dependency properties, then apply the saved grouping and
		/// view type. The radio-button sync and handler attachment after the guarded block run on
		/// every load.
		/// </summary>
		private void DevicePhotoView_Loaded(object sender, RoutedEventArgs e)
		{
			var devicePhotoVM = this.DataContext as DevicePhotoVM;

			if (isLoaded == false)
			{
				// Without a DevicePhotoVM data context the layout falls back to General.
				if (devicePhotoVM == null)
				{
					this.connType = ConnectionMode.General;
				}
				else
				{   									
					if (devicePhotoVM.PhotoViewType == ViewType.List)
					{
						this.ui_rdbList.IsChecked = true;
					}
					else if (devicePhotoVM.PhotoViewType == ViewType.Thumbnail)
					{
						this.ui_rbtnThumbnail.IsChecked = true;
					}

					// Device modes are folded into three layouts: MTP and SmartSwitch use MTP,
					// wifi, USB and TCP use MSC, and anything else uses General. The unqualified
					// ConnectionMode here is the nested enum, not the device interface enum.
					if (devicePhotoVM.getConMode() == Evvinor.Interface.Device.ConnectionMode.MTP || devicePhotoVM.getConMode() == Evvinor.Interface.Device.ConnectionMode.SMARTSWITCH)
					{
						this.connType = ConnectionMode.MTP;
						this.nISMTPIndex = 1;
					}
					else if (devicePhotoVM.getConMode() == Evvinor.Interface.Device.ConnectionMode.wifi || devicePhotoVM.getConMode() == Evvinor.Interface.Device.ConnectionMode.USB || devicePhotoVM.getConMode() == Evvinor.Interface.Device.ConnectionMode.TCP)
					{
						this.connType = ConnectionMode.MSC;
						this.nISMTPIndex = 0;
					}
					else
					{
						this.connType = DevicePhotoView.ConnectionMode.General;
						this.nISMTPIndex = 1;
					}				
				}

				// Must run after connType is set, because GetHeaders and the position offsets
				// inside InitColumn depend on it.
				InitColumn();

				// These bindings have no Source, so they resolve against the control's
				// DataContext, the DevicePhotoVM.
				Binding groupingTypeBinding = new Binding("GroupingType");
				groupingTypeBinding.Mode = BindingMode.TwoWay;

				this.SetBinding(GroupingTypeProperty, groupingTypeBinding);

				Binding sortTypeBinding = new Binding("SortType");
				sortTypeBinding.Mode = BindingMode.TwoWay;

				this.SetBinding(SortTypeProperty, sortTypeBinding);

				Binding uiUpdateBinding = new Binding("UIUpdate");
				uiUpdateBinding.Mode = BindingMode.TwoWay;

				this.SetBinding(UIUpdateProperty, uiUpdateBinding);

				Binding memoryTypeBinding = new Binding("UseViewEMemoryType");
				memoryTypeBinding.Mode = BindingMode.TwoWay;

				this.SetBinding(UseViewEMemoryTypeProperty, memoryTypeBinding);
				
				Binding fileAddFinishBinding = new Binding("AddFileFinished");
				fileAddFinishBinding.Mode = BindingMode.TwoWay;

				this.SetBinding(PhotoAddFinishProperty, fileAddFinishBinding);
				
				// Because the binding was just made TwoWay, assigning the saved grouping also
				// pushes it to the view model's GroupingType.
				GroupingType = (PhotoGroupingKind)Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.PhotoThumbnailType;

				ChangeListType((ViewType)Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.PhotoListViewType);
				
				DevicePhotoVM viewModel = this.DataContext as DevicePhotoVM;

				if (viewModel != null)
				{
					// When the table is still empty at load, the view type is applied again once
					// rows first arrive. DefaultView_ListChanged detaches itself after one call.
					if (viewModel.ItemsTable.DefaultView.Count == 0)
					{
						viewModel.ItemsTable.DefaultView.ListChanged += new ListChangedEventHandler(DefaultView_ListChanged);
					}
				}

				isLoaded = true;
			}

			// Runs on every load so the two view radio buttons match the view model even after the
			// control is reloaded. The thumbnail case also regroups.
			if (devicePhotoVM != null)
			{
				switch (devicePhotoVM.PhotoViewType)
				{
					case ViewType.List:
						ui_rdbList.IsChecked = true;
						ui_rbtnThumbnail.IsChecked = false;
						break;

					case ViewType.Thumbnail:
						ui_rdbList.IsChecked = false;
						ui_rbtnThumbnail.IsChecked = true;

						ChangeGroupDescription();
						break;

					default:
						ui_rdbList.IsChecked = false;
						ui_rbtnThumbnail.IsChecked = false;
						break;
				}
			}

			AddEventHandler();
		}

		/// <summary>
		/// Delete and Save are enabled only while the list has items. LayoutUpdated fires very
		/// often, so this check must stay cheap.
		/// </summary>
		private void ui_listview_LayoutUpdated(object sender, EventArgs e)
		{
			if (ui_listview.Items.Count > 0)
			{
				ui_btn_Del.IsEnabled = true;
				ui_btn_Save.IsEnabled = true;
			}
			else
			{
				ui_btn_Del.IsEnabled = false;
				ui_btn_Save.IsEnabled = false;
			}
		}

		/// <summary>
		/// Same enabling rule as the layout handler, also applied when the current item changes.
		/// </summary>
		private void Items_CurrentChanged(object sender, EventArgs e)
		{
			if (ui_listview.Items.Count > 0)
			{
				ui_btn_Del.IsEnabled = true;
				ui_btn_Save.IsEnabled = true;
			}
			else
			{
				ui_btn_Del.IsEnabled = false;
				ui_btn_Save.IsEnabled = false;
			}
		}

		/// <summary>
		/// One-shot handler. Once rows appear it unsubscribes and re-applies the saved view type,
		/// so the list style and sort take effect on real data.
		/// </summary>
		private void DefaultView_ListChanged(object sender, ListChangedEventArgs e)
		{
			DevicePhotoVM viewModel = this.DataContext as DevicePhotoVM;

			if (viewModel != null && viewModel.ItemsTable != null && viewModel.ItemsTable.DefaultView != null)
			{			
				// Removing a freshly created delegate works because delegates compare equal by
				// target and method.
				viewModel.ItemsTable.DefaultView.ListChanged -= new ListChangedEventHandler(DefaultView_ListChanged);
				ChangeListType((ViewType)Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.PhotoListViewType);
			}
		}

		/// <summary>
		/// The context menu is a resource outside the visual tree and does not inherit DataContext,
		/// so each new data context is copied onto it here.
		/// </summary>
		private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// View에 ContextMenu 바인딩
			ContextMenu menu = this.FindResource("DevicePhotoContextMenu") as ContextMenu;
			if (menu != null)
			{
				menu.DataContext = e.NewValue;
			}
		}
		// Header CheckBox
		private void ListViewHeader_Click(object sender, RoutedEventArgs e)
		{
			// An indeterminate (null) header check state unselects everything, the same as
			// unchecked.
			CheckBox cb = sender as CheckBox;
			if (cb != null)
			{
				if (cb.IsChecked == true)
				{
					ui_listview.SelectAll();
				}
				else
				{
					ui_listview.UnselectAll();
				}
			}
		}

		/// <summary>
		/// Finds the first column whose displayed header equals the localized image caption and
		/// removes it from the grid view. Unlike the header-menu paths, the column is not parked in
		/// columnList, so it cannot be restored from the menu.
		/// </summary>
		public void RemoveImageViewColumn()
		{
			string header = Evvinor.Locale.Resources.Res.MNU_Image; 
			GridView grdView = this.ui_listview.View as GridView;
			SortableGridViewColumn image = null;
			foreach (SortableGridViewColumn column in grdView.Columns)
			{
				if (column.Header != null && header.Equals(column.Header.ToString()))
				{
					image = column;
					break;
				}
			}
			if (image != null)
			{
				grdView.Columns.Remove(image);
			}
		}
       
		private void ui_listview_Loaded(Object sender, RoutedEventArgs e)
		{
			if (bConMode==true)
			{
				RemoveImageViewColumn();
			}
		}
		// A double click on a photo opens it.
		private void ui_listview_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			DevicePhotoVM viewModel = this.DataContext as DevicePhotoVM;
			// ContainerFromElement is non-null only when the double-click landed inside an item
			// container, so clicks on empty space or headers do not open anything. The whole
			// selection is passed to the command.
			if (viewModel != null && ItemsControl.ContainerFromElement(ui_listview, e.OriginalSource as DependencyObject) != null
				&& viewModel.OpenCommand.CanExecute(ui_listview.SelectedItems))
			{
				viewModel.OpenCommand.Execute(ui_listview.SelectedItems);
			}
		}

		// 초기 Header 생성
		private void InitColumn()
		{
			// Initialize headers and item size if the saved settings for them are not available.
			if (Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.ColumnHeaders == null || Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.ColumnHeaderSize == null)
			{
				// When either saved list is missing, both are recreated and InitializeColumn_Click
				// rebuilds the default layout, widths included.
				Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.ColumnHeaders = new ArrayList();
				Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.ColumnHeaderSize = new ArrayList();

				InitializeColumn_Click(null, null);

			}
			else
			{
				// Localized headers in target order. The first one or two entries are fixed
				// (FileName, plus Image when not MTP), followed by the saved optional columns.
				ArrayList headerList = GetHeaders();

				GridView grdView = this.ui_listview.View as GridView;
				// Maps a target position to a column; the grid is rebuilt from it in ascending key
				// order.
				Dictionary<int, object> modiColumnOrder = new Dictionary<int, object>();

				// Columns with no header keep their current index and each one bumps this offset.
				// For headed columns outside MTP the offset is forced to 1. Example, non-MTP with
				// headers [Image, FileName, EditDate]: Image goes to 1, FileName to 2, EditDate to
				// 3.
				int initIndex = 0;

				foreach (SortableGridViewColumn grdViewColumn in grdView.Columns)
				{
					bool result = false;

					if (grdViewColumn.Header == null)
					{
						int index = grdView.Columns.IndexOf(grdViewColumn);
						modiColumnOrder.Add(index, grdViewColumn);
						initIndex += 1;
					}
					else
					{
						if (this.connType != Evvinor.Plugin.DevicePhoto.DevicePhotoView.ConnectionMode.MTP)
						{
							initIndex = 1;
						}

						string strHeaderInfo = grdViewColumn.HeaderInfo;

						foreach (object o in headerList)
						{
							// Columns are matched by HeaderInfo against the localized header text.
							// The first matching list entry fixes the column's position.
							if (strHeaderInfo.Equals(o.ToString()))
							{
								int index = headerList.IndexOf(strHeaderInfo);
								modiColumnOrder.Add((index + initIndex), grdViewColumn);
								result = true;
								break;
							}
						}

						// Columns not named in the saved headers are hidden but kept in columnList
						// for the header menu.
						if (!result)
						{
							columnList.Add(grdViewColumn);
						}

					}
				}

				foreach (SortableGridViewColumn grdViewColumn in columnList)
				{
					grdView.Columns.Remove(grdViewColumn);
				}

				// Only positions below the number of placed columns are re-added, in ascending
				// order; keys absent from the map are skipped.
				int count = modiColumnOrder.Count;
				grdView.Columns.Clear();

				for (int i = 0; i < count; i++)
				{
					if (modiColumnOrder.ContainsKey(i))
					{
						grdView.Columns.Add(modiColumnOrder[i] as SortableGridViewColumn);
					}
				}

				// With no saved sizes yet, the current widths of the headed columns are recorded
				// in display order.
				if (Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.ColumnHeaderSize.Count == 0)
				{
					foreach (var grdViewColumn in grdView.Columns)
					{
						if (grdViewColumn.Header != null)
							Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.ColumnHeaderSize.Add(grdViewColumn.Width);
					}
				}
				else
				{
					// Saved widths are applied by position among headed columns, with the offset
					// reset so header-less columns are not counted.
					initIndex = 0;

					foreach (SortableGridViewColumn grdViewColumn in grdView.Columns)
					{
						if (grdViewColumn.Header == null)
						{
							initIndex++;
						}
						else
						{
							int index = grdView.Columns.IndexOf(grdViewColumn);

							// A column whose position has no saved width keeps its current width.
							if (Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.ColumnHeaderSize.Count <= index - initIndex)
							{
								initIndex++;
								continue;
							}

							if (index - initIndex < 0)
							{
								initIndex++;
								continue;
							}

							// Columns with equal minimum and maximum width are fixed size and
							// never get a saved width.
							bool bFixedSize = false;
							MinMaxWidthSupportGridViewColumn minMaxColumn = grdViewColumn as MinMaxWidthSupportGridViewColumn;
							if (minMaxColumn != null && grdViewColumn.MinWidth == grdViewColumn.MaxWidth)
							{
								bFixedSize = true;
							}
							// The read is shifted by nISMTPIndex. If the shifted index runs past
							// the saved list, the catch falls back to the unshifted index.
							// Example: MTP with nISMTPIndex 1 gives the first headed column
							// ColumnHeaderSize[1], or [0] if [1] is absent.
							try
							{
								if (bFixedSize == false)
									grdViewColumn.Width = (double)Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.ColumnHeaderSize[nISMTPIndex + (index - initIndex)];
							}
							catch
							{
								if (bFixedSize == false)
									grdViewColumn.Width = (double)Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.ColumnHeaderSize[index - initIndex];
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The menu item's header is the localized column caption, the same text compared against
		/// HeaderInfo when the column is re-added.
		/// </summary>
		private void ListViewHeader_ContextMenu_Checked(object sender, RoutedEventArgs e)
		{
			MenuItem mItem = sender as MenuItem;

			if (mItem == null)
			{
				return;
			}

			string strHeader = mItem.Header.ToString();

			if (string.IsNullOrEmpty(strHeader))
			{
				return;
			}

			AddListViewColumn(strHeader);
		}

		private void ListViewHeader_ContextMenu_Unchecked(object sender, RoutedEventArgs e)
		{
			var mItem = sender as MenuItem;
			if (mItem == null)
			{
				return;
			}

			var grdView = this.ui_listview.View as GridView;
			if (grdView == null)
			{
				return;
			}

			// At most two columns, header-less ones included, cannot be reduced further. The item
			// is re-checked instead; its Checked handler then finds the column already visible and
			// does nothing.
			if (grdView.Columns.Count <= 2)
			{
				mItem.IsChecked = true;
				return;
			}

			string strHeader = mItem.Header.ToString();

			if (string.IsNullOrEmpty(strHeader))
			{
				return;
			}

			RemoveListViewColumn(strHeader);
		}

		/// <summary>
		/// Records which column was right-clicked and sets each menu item's check mark to show
		/// whether its column is visible. currentHederIndex counts the columns before the first
		/// HeaderInfo match, so it equals the column count when none match.
		/// </summary>
		private void ListViewHeader_ContextMenu_Opened(object sender, RoutedEventArgs e)
		{
			currentHederIndex = 0;

			GridView grdView = this.ui_listview.View as GridView;
			var contexMenu = sender as ContextMenu;

			if (grdView == null || contexMenu == null)
			{
				return;
			}

			SortableGridViewColumn grdViewColumn = null;

			try
			{
				// When the menu was not opened over a column header, the null cast throws and is
				// swallowed, leaving the column null. The handler then returns with the index at 0
				// and the check marks untouched.
				grdViewColumn = (contexMenu.PlacementTarget as GridViewColumnHeader).Column as SortableGridViewColumn;
			}
			catch
			{

			}

			if (grdViewColumn == null)
			{
				return;
			}

			if (!string.IsNullOrEmpty(grdViewColumn.HeaderInfo))
			{
				foreach (SortableGridViewColumn gridColumn in grdView.Columns)
				{
					if (grdViewColumn.HeaderInfo.Equals(gridColumn.HeaderInfo))
					{
						break;
					}
					currentHederIndex++;
				}
			}

			bool bchecked = false;

			for (int i = 0; i < contexMenu.Items.Count; i++)
			{
				var menuItem = contexMenu.Items[i] as MenuItem;
				if (menuItem != null)
				{
					bchecked = false;
					foreach (SortableGridViewColumn gridColumn in grdView.Columns)
					{
						if (!string.IsNullOrEmpty(gridColumn.HeaderInfo))
						{
							if (menuItem.Header.ToString().Equals(gridColumn.HeaderInfo))
							{
								bchecked = true;
								break;
							}
						}
					}

					menuItem.IsChecked = bchecked;
				}
			}
		}

		/// <summary>
		/// Re-shows a hidden column. It returns early if the column is already visible, and only
		/// columns parked in columnList can come back. The column takes its last actual width, or
		/// 100 if that is unset or zero.
		/// </summary>
		private void AddListViewColumn(string headerName)
		{
			GridView grdView = this.ui_listview.View as GridView;
			if (grdView == null)
			{
				return;
			}

			bool bFound = false;

			foreach (SortableGridViewColumn grdViewColumn in grdView.Columns)
			{
				if (!string.IsNullOrEmpty(grdViewColumn.HeaderInfo))
				{
					if (headerName.Equals(grdViewColumn.HeaderInfo))
					{
						bFound = true;
						break;
					}
				}
			}

			if (bFound)
			{
				return;
			}

			SortableGridViewColumn gvColumn = null;

			foreach (SortableGridViewColumn grdViewColumn in columnList)
			{
				if (headerName.Equals(grdViewColumn.HeaderInfo))
				{
					gvColumn = grdViewColumn;
					break;
				}
			}

			if (gvColumn != null)
			{
				if (!Double.IsNaN(gvColumn.ActualWidth) && gvColumn.ActualWidth > 0)
				{
					gvColumn.Width = gvColumn.ActualWidth;
				}
				else
				{
					gvColumn.Width = 100;
				}

				// An index of 0, meaning the first column or no column was right-clicked, appends
				// at the end. Otherwise the insertion point is pushed past the leading columns
				// first.
				if (currentHederIndex == 0)
				{
					if (!grdView.Columns.Contains(gvColumn))
					{
						grdView.Columns.Add(gvColumn);
						Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.ColumnHeaders.Add(GetResourceName(gvColumn.HeaderInfo));
					}
				}
				else
				{
					// An index past the end makes Insert throw; the catch then appends the column
					// and its key instead.
					try
					{
						// Example: in MSC a right-click on column 1 inserts at 3, and on column 2
						// also at 3. In MTP and General, 1 becomes 2.
						if (connType == ConnectionMode.MSC)
						{
							if (currentHederIndex == 1)
							{
								currentHederIndex++;
								currentHederIndex++;
							}
							else if (currentHederIndex == 2)
							{
								currentHederIndex++;
							}
						}
						else if (connType == ConnectionMode.MTP)
						{
							if (currentHederIndex == 1)
							{
								currentHederIndex++;
							}
						}
						else
						{
							if (currentHederIndex == 1)
							{
								currentHederIndex++;
							}
						}
						if (!grdView.Columns.Contains(gvColumn))
						{
							grdView.Columns.Insert(currentHederIndex, gvColumn);
							Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.ColumnHeaders.Insert(currentHederIndex, GetResourceName(gvColumn.HeaderInfo));
						}
					}
					catch
					{
						if (!grdView.Columns.Contains(gvColumn))
						{
							grdView.Columns.Add(gvColumn);
							Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.ColumnHeaders.Add(GetResourceName(gvColumn.HeaderInfo));
						}
					}
				}
				// Once visible again, the column leaves the hidden list so it is not offered
				// twice.
				columnList.Remove(gvColumn);
			}
		}

		/// <summary>
		/// Hides a column by its displayed header text, parks it in columnList and drops its
		/// resource key from the saved header list so the next InitColumn leaves it hidden.
		/// </summary>
		private void RemoveListViewColumn(string headerName)
		{
			GridView grdView = this.ui_listview.View as GridView;
			SortableGridViewColumn gvColumn = null;

			foreach (SortableGridViewColumn column in grdView.Columns)
			{
				if((column.Header != null) && headerName.Equals(column.Header.ToString()))
				{ 
					gvColumn = column; 
					break;
				}
			}

			if (gvColumn != null)
			{
				grdView.Columns.Remove(gvColumn);

				if (!columnList.Contains(gvColumn))
				{
					columnList.Add(gvColumn);
					Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.ColumnHeaders.Remove(GetResourceName(gvColumn.HeaderInfo));
				}
			}
		}

		/// <summary>
		/// Resets columns to the defaults. It rewrites the saved keys for the connection mode (no
		/// Image entry for MTP), hides columns outside that list, restores parked ones that belong,
		/// rebuilds the order, records widths and applies the fixed default widths. Any exception
		/// is swallowed.
		/// </summary>
		private void InitializeColumn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.ColumnHeaders.Clear();
				Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.ColumnHeaderSize.Clear();

				string[] initList = null;
				if (connType == ConnectionMode.MTP)
				{
					string[] initMTPList = {
							"Res.MNU_FileName",
							"Res.MNU_Resolution",
							"Res.MNU_ShootingDate",
							"Res.MNU_EditDate",
							"Res.MNU_FileSize"
					};
					initList = initMTPList;
				}
				else
				{
					string[] initImageList = {
							"Res.MNU_Image",
							"Res.MNU_FileName",
							"Res.MNU_Resolution",
							"Res.MNU_ShootingDate",
							"Res.MNU_EditDate",
							"Res.MNU_FileSize"
					};
					initList = initImageList;
				}

				foreach (string s in initList)
				{
					Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.ColumnHeaders.Add(s);
				}

				ArrayList headerList = GetHeaders();

				GridView grdView = this.ui_listview.View as GridView;
				bool bResult;

				#region InitList

				Dictionary<int, object> modiColumnOrder = new Dictionary<int, object>();

				int initIndex = 0;

				// Headed columns missing from the default header list are parked. Header-less
				// columns always stay.
				foreach (SortableGridViewColumn grdViewColumn in grdView.Columns)
				{
					bResult = false;
					if (!string.IsNullOrEmpty(grdViewColumn.HeaderInfo))
					{
						foreach (string s in headerList)
						{
							if (grdViewColumn.HeaderInfo.Equals(s))
							{
								bResult = true;
								break;
							}
						}

						if (bResult == false)
						{
							columnList.Add(grdViewColumn);
						}
					}
				}

				// Each parked column leaves the grid and is appended again only if it belongs to
				// the default list, which restores columns hidden before the reset.
				foreach (SortableGridViewColumn grdViewColumn in columnList)
				{
					grdView.Columns.Remove(grdViewColumn);

					string strHeaderInfo = grdViewColumn.HeaderInfo;

					foreach (string str in headerList)
					{
						if (strHeaderInfo.Equals(str))
						{
							grdView.Columns.Add(grdViewColumn);
						}
					}
				}

				// Positions follow the same rule as in InitColumn: header-less columns keep their
				// index and the others land at their header-list index plus the offset. Columns
				// absent from the list get no position.
				foreach (SortableGridViewColumn grdViewColumn in grdView.Columns)
				{
					if (grdViewColumn.Header == null)
					{
						int index = grdView.Columns.IndexOf(grdViewColumn);
						modiColumnOrder.Add(index, grdViewColumn);
						initIndex += 1;
					}
					else
					{
						string strHeaderInfo = grdViewColumn.HeaderInfo;

						if (this.connType != ConnectionMode.MTP)
						{
							initIndex = 1;
						}
						int idx = headerList.IndexOf(strHeaderInfo);
						if (idx >= 0)
						{
							modiColumnOrder.Add(idx + initIndex, grdViewColumn);
						}
					}
				}

				// Here every column counts toward the rebuild range, not only the placed ones.
				int count = grdView.Columns.Count;
				grdView.Columns.Clear();

				for (int i = 0; i < count; i++)
				{
					if (modiColumnOrder.ContainsKey(i))
					{
						grdView.Columns.Add(modiColumnOrder[i] as SortableGridViewColumn);
					}
				}

				// The sizes were cleared at the start, so this always records the widths as they
				// stand before Autorow_Click sets the defaults.
				if (Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.ColumnHeaderSize.Count == 0)
				{
					foreach (var grdViewColumn in grdView.Columns)
					{
						if (grdViewColumn.Header != null)
							Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.ColumnHeaderSize.Add(grdViewColumn.Width);
					}
				}

				#endregion

				Autorow_Click(null, null);
			}
			catch
			{ }
		}



		/// <summary>
		/// Applies fixed default widths by column, with MTP values chosen for a layout without the
		/// image column. Both default sets add up to 945: 76+366+165+168+80+90 without MTP and
		/// 396+178+178+93+100 with MTP. Columns not listed, such as Rating or Tag, keep their
		/// width.
		/// </summary>
		private void Autorow_Click(object sender, RoutedEventArgs e)
		{
			GridView grdView = ui_listview.View as GridView;


			foreach (SortableGridViewColumn grdViewColumn in grdView.Columns)
			{
				if (!string.IsNullOrEmpty(grdViewColumn.HeaderInfo))
				{
					// The image column is recognised by its displayed header; the others are
					// recognised by HeaderInfo.
					if (grdViewColumn.Header.ToString() == Evvinor.Locale.Resources.Res.MNU_Image)
					{
						grdViewColumn.Width = 76;
					}
					else if (grdViewColumn.HeaderInfo == Evvinor.Locale.Resources.Res.MNU_FileName)
					{
						grdViewColumn.Width = this.connType == ConnectionMode.MTP ? 396 : 366;
					}
					else if (grdViewColumn.HeaderInfo == Evvinor.Locale.Resources.Res.MNU_EditDate)
					{
						grdViewColumn.Width = this.connType == ConnectionMode.MTP ? 178 : 165;
					}
					else if (grdViewColumn.HeaderInfo == Evvinor.Locale.Resources.Res.MNU_ShootingDate)
					{
						grdViewColumn.Width = this.connType == ConnectionMode.MTP ? 178 : 168;
					}
					else if (grdViewColumn.HeaderInfo == Evvinor.Locale.Resources.Res.MNU_CreateDate)
					{
						grdViewColumn.Width = this.connType == ConnectionMode.MTP ? 178 : 168;
					}

					else if (grdViewColumn.HeaderInfo == Evvinor.Locale.Resources.Res.MNU_FileSize)
					{
						grdViewColumn.Width = this.connType == ConnectionMode.MTP ? 93 : 80;
					}
					else if (grdViewColumn.HeaderInfo == Evvinor.Locale.Resources.Res.MNU_Resolution)
					{
						grdViewColumn.Width = this.connType == ConnectionMode.MTP ? 100 : 90;
					}
				}
			}
		}
		/// <summary>
		/// User Setting에 저장된 Header에 대한 보정 작업 수행
		/// </summary>
		/// <returns>수정된 Header저장 ArrayList</returns>
		private ArrayList GetHeaders()
		{
			// Stored keys other than the nine mapped below are dropped. That includes the FileName
			// and Image keys written by InitializeColumn_Click, which are added here first
			// instead. Example: non-MTP keys [Res.MNU_Image, Res.MNU_FileName, Res.MNU_Resolution]
			// give [Image, FileName, Resolution] in localized text.
			ArrayList headerList = new ArrayList();

			if (connType == ConnectionMode.MTP)
			{
				headerList.Add(Evvinor.Locale.Resources.Res.MNU_FileName);
			}
			else
			{
				headerList.Add(Evvinor.Locale.Resources.Res.MNU_Image);
				headerList.Add(Evvinor.Locale.Resources.Res.MNU_FileName);
			}

			foreach (object obj in Evvinor.Plugin.DevicePhoto.Properties.Settings.Default.ColumnHeaders)
			{
				if (obj.ToString() == "Res.MNU_Rating")
				{
					headerList.Add(Evvinor.Locale.Resources.Res.MNU_Rating);
				}
				else if (obj.ToString() == "Res.MNU_EditDate")
				{
					headerList.Add(Evvinor.Locale.Resources.Res.MNU_EditDate);
				}
				else if (obj.ToString() == "Res.MNU_ShootingDate")
				{
					headerList.Add(Evvinor.Locale.Resources.Res.MNU_ShootingDate);
				}
				else if (obj.ToString() == "Res.MNU_FileSize")
				{
					headerList.Add(Evvinor.Locale.Resources.Res.MNU_FileSize);
				}
				else if (obj.ToString() == "Res.MNU_Resolution")
				{
					headerList.Add(Evvinor.Locale.Resources.Res.MNU_Resolution);
				}
				else if (obj.ToString() == "Res.MSG_Tag")
				{
					headerList.Add(Evvinor.Locale.Resources.Res.MSG_Tag);
				}
				else if (obj.ToString() == "Res.MNU_FileFormat")
				{
					headerList.Add(Evvinor.Locale.Resources.Res.MNU_FileFormat);
				}
				else if (obj.ToString() == "Res.MNU_CameraModel")
				{
					headerList.Add(Evvinor.Locale.Resources.Res.MNU_CameraModel);
				}
				else if (obj.ToString() == "Res.MNU_CreateDate")
				{
					headerList.Add(Evvinor.Locale.Resources.Res.MNU_CreateDate);
				}
			}

			return headerList;
		}

		/// <summary>
		/// Reverse of GetHeaders: turns localized header text back into the key stored in settings,
		/// so saved layouts survive a change of language. The image caption is not mapped.
		/// </summary>
		private string GetResourceName(string strHeaderInfo)
		{
			if (strHeaderInfo == Evvinor.Locale.Resources.Res.MNU_FileName)
			{
				return "Res.MNU_FileName";
			}
			else if (strHeaderInfo == Evvinor.Locale.Resources.Res.MNU_Rating)
			{
				return "Res.MNU_Rating";
			}
			else if (strHeaderInfo == Evvinor.Locale.Resources.Res.MNU_ShootingDate)
			{
				return "Res.MNU_ShootingDate";
			}
			else if (strHeaderInfo == Evvinor.Locale.Resources.Res.MNU_EditDate)
			{
				return "Res.MNU_EditDate";
			}
			else if (strHeaderInfo == Evvinor.Locale.Resources.Res.MNU_FileSize)
			{
				return "Res.MNU_FileSize";
			}
			else if (strHeaderInfo == Evvinor.Locale.Resources.Res.MNU_Resolution)
			{
				return "Res.MNU_Resolution";
			}
			else if (strHeaderInfo == Evvinor.Locale.Resources.Res.MSG_Tag)
			{
				return "Res.MSG_Tag";
			}
			else if (strHeaderInfo == Evvinor.Locale.Resources.Res.MNU_FileFormat)
			{
				return "Res.MNU_FileFormat";
			}
			else if (strHeaderInfo == Evvinor.Locale.Resources.Res.MNU_CameraModel)
			{
				return "Res.MNU_CameraModel";
			}
			else if (strHeaderInfo == Evvinor.Locale.Resources.Res.MNU_CreateDate)
			{
				return "Res.MNU_CreateDate";
			}
			return "";
		}

		/// <summary>
		/// 상단 Tab 영역의 Size에 시각효과를 주기 위한 기능.
		/// </summary>
		private void ui_brdTabArea_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Free width is the tab area minus the slider panel. Example: 800 minus 250 leaves
			// 550, which is over 203, so the panel shows while thumbnails are selected.
			SavebrdTabAreaWidth = this.ui_brdTabArea.ActualWidth;
			SaveTabAreardbGridWidth = this.ui_scale_sliderDockPanel.ActualWidth;

			EmptyArea = SavebrdTabAreaWidth - SaveTabAreardbGridWidth;

			if (EmptyArea > Savescale_sliderWidth)
			{		
				if (ui_rbtnThumbnail.IsChecked == true || ui_rbtnThumbnail.IsChecked == null)
				{	
					this.ui_scale_sliderDockPanel.Visibility = Visibility.Visible;	
				}
				else
				{	
					this.ui_scale_sliderDockPanel.Visibility = Visibility.Collapsed;
				}
			}
			else
			{			
				this.ui_scale_sliderDockPanel.Visibility = Visibility.Collapsed;
			}
		}

		private void ui_scale_sliderGrid_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// A collapsed panel measures zero width, so this handler only hides it;
			// ui_brdTabArea_SizeChanged is the one that can show it again.
			if (this.ui_scale_sliderDockPanel.ActualWidth > Savescale_sliderWidth)
			{		
				if (ui_rbtnThumbnail.IsChecked == true || ui_rbtnThumbnail.IsChecked == null)
				{	
					this.ui_scale_sliderDockPanel.Visibility = Visibility.Visible;	
				}
				else
				{	
					this.ui_scale_sliderDockPanel.Visibility = Visibility.Collapsed;	
				}
			}
			else
			{			
				this.ui_scale_sliderDockPanel.Visibility = Visibility.Collapsed;
			}
		}

		private void ui_scale_slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			double center = 0;
			double snapRange = 0;

			// The slider snaps to its midpoint inside ±8 % of it, and the tile size resource is 48
			// plus twice the value. Example: range 0–100 gives center 50 and snap 4, so values
			// strictly between 46 and 54 become 50 and tiles are 148.
			Slider slider = e.Source as Slider;
			if (slider != null)
			{
				center = (slider.Minimum + slider.Maximum) / 2;
				snapRange = center * 0.08;

				if (e.NewValue < center + snapRange && e.NewValue > center - snapRange)
				{
					slider.Value = center;
				}

				this.Resources["PhotoTileSize"] = 48 + slider.Value * 2;
			}
		}

		/// <summary>
		/// Check boxes of the group headers now in the visual tree, added on their Loaded and
		/// removed on their Unloaded.
		/// </summary>
		private List<CheckBox> groupCheckBoxList { get; set; }

		private void GroupCheckBox_Loaded(object sender, RoutedEventArgs e)
		{
			CheckBox checkBox = sender as CheckBox;
					   		
			if (groupCheckBoxList == null)
			{
				groupCheckBoxList = new List<CheckBox>();
			}

			groupCheckBoxList.Add(checkBox);
			
				// A new group box starts checked when every item is selected (and also when the
				// list is empty, as 0 equals 0); otherwise it reflects its own group.
				if (ui_listview.Items.Count == ui_listview.SelectedItems.Count)
				{
					checkBox.IsChecked = true;
				}
				else
				{
					CheckSelectionOfGroupBox(checkBox);
				}
		}

		private void GroupCheckBox_Unloaded(object sender, RoutedEventArgs e)
		{
			CheckBox checkBox = sender as CheckBox;
			if (groupCheckBoxList != null && groupCheckBoxList.Contains(checkBox))
			{
				groupCheckBoxList.Remove(checkBox);
			}
		}

		private void GroupCheckBox_Click(object sender, RoutedEventArgs e)
		{
			CheckBox cb = e.Source as CheckBox;
			if (cb == null)
			{
				return;
			}

			if (cb.IsChecked == true)
			{
				CheckedGroupCheckBox(cb);
			}
			else
			{
				UncheckedGroupCheckBox(cb);
			}
		}

		private void CheckedGroupCheckBox(CheckBox cb)
		{
			// Modifiers must equal exactly Ctrl or exactly Shift to extend the selection.
			// Ctrl+Shift counts as neither, so the selection and the other group boxes are
			// cleared.
			if (Keyboard.Modifiers != ModifierKeys.Control && Keyboard.Modifiers != ModifierKeys.Shift)
			{
				ui_listview.UnselectAll();
				if (groupCheckBoxList != null)
				{
					foreach (CheckBox chk in groupCheckBoxList)
					{
						if (chk != cb)
						{
							chk.IsChecked = false;
						}
					}
				}
			}

			CollectionViewGroup group = cb.DataContext as CollectionViewGroup;

			if (group != null)
			{
				try
				{
					// Selects the group's items; the box is forced back to checked.
					ui_listview.SetSelectedItemsByForce(group.Items);
					if (cb.IsChecked == false)
					{
						cb.IsChecked = true;
					}
				}
				catch (Exception ex)
				{
					EvvinorLogger.Log("GroupCheckBox_Checked : " + ex.ToString());
				}
			}
		}

		/// <summary>
		/// Unchecking with no modifier while more than this group is selected narrows the selection
		/// to this group and leaves the box checked. Otherwise the group's items are removed from
		/// the selection and their item check marks cleared.
		/// </summary>
		private void UncheckedGroupCheckBox(CheckBox cb)
		{
			CollectionViewGroup group = cb.DataContext as CollectionViewGroup;
			if (group != null)
			{
				if (Keyboard.Modifiers == ModifierKeys.None && ui_listview.SelectedItems.Count > group.ItemCount)
				{
					ui_listview.SelectedItems.Clear();

					foreach (DataRowView dr in group.Items)
					{
						ui_listview.SelectedItems.Add(dr);
						cb.IsChecked = true;
						
						MultiDragListViewItem item = ui_listview.ItemContainerGenerator.ContainerFromItem(dr) as MultiDragListViewItem;
						if (item != null)
						{
							item.IsItemChecked = true;
						}
					}
				}
				else
				{
					foreach (DataRowView dr in group.Items)
					{
						ui_listview.SelectedItems.Remove(dr);

						MultiDragListViewItem item = ui_listview.ItemContainerGenerator.ContainerFromItem(dr) as MultiDragListViewItem;
						if (item != null)
						{
							item.IsItemChecked = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Re-applies the current view type so styles and grouping are rebuilt.
		/// </summary>
		private void OnApplyGroupingStyle(object sender, RoutedEventArgs e)
		{
			ChangeListType(ui_listview.CurrentViewType);
		}


		public void ChangeListType(ViewType listViewKind)
		{

			// Mobile mode overrides the requested kind and forces the list layout.
			if (bMobileMode)
			{
				listViewKind = ViewType.List;
			}

			// List layout: group view off, list style, groupings and sorts cleared on the shared
			// source, then the list sort applied.
			if (listViewKind == ViewType.List)
			{
				ui_listview.IsGroupViewSupported = false;

				Style style = this.FindResource("stl_PdlListStyle") as Style;
				if (style != null)
				{
					ui_listview.Style = style;
				}

				// ChangeGroupDescription 함수에서 ui_listview.CurrentViewType를 체크하고 동작하므로 순서 꼭!! 지색하기
				CollectionViewSource groupSource = this.FindResource("groupingSource") as CollectionViewSource;
				if (groupSource != null)
				{
					groupSource.GroupDescriptions.Clear();
					groupSource.SortDescriptions.Clear();
				}



				if (ui_rdbList.IsChecked == false)
				{
					ui_rdbList.IsChecked = true;
				}

				ui_rbtnThumbnail.IsChecked = false;

				// The sort is queued at Render priority so it runs after the new style has been
				// applied.
				Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
				{
					ui_listview.Sort(ListSortType, ui_listview);

				}));
					
			}
			else
			{
				// Thumbnail layout: group view on, thumbnail style, group style added only once,
				// then grouping rebuilt from GroupingType.
				ui_listview.IsGroupViewSupported = true;


				Style style = this.FindResource("stl_PdlThumbnail") as Style;
				if (style != null)
				{
					ui_listview.Style = style;
				}

				// ChangeGroupDescription 함수에서 ui_listview.CurrentViewType를 체크하고 동작하므로 순서 꼭!! 지색하기
				ui_rdbList.IsChecked = false;

				GroupStyle groupingStyle = this.FindResource("groupStyle_Thumbnail") as GroupStyle;
				if (groupingStyle != null && !ui_listview.GroupStyle.Contains(groupingStyle))
				{
					ui_listview.GroupStyle.Add(groupingStyle);

				}


				ChangeGroupDescription();
			}
		}

		public Evvinor.UI.Util.GroupingTypeToDayConverter _DayConverter = new Evvinor.UI.Util.GroupingTypeToDayConverter();
		public Evvinor.UI.Util.GroupingTypeToDayConverter DayConverter
		{
			get
			{
				return _DayConverter;
			}
		}

		public Evvinor.UI.Util.GroupingTypeToMonthConverter _MonthConverter = new Evvinor.UI.Util.GroupingTypeToMonthConverter();
		public Evvinor.UI.Util.GroupingTypeToMonthConverter MonthConverter
		{
			get
			{
				return _MonthConverter;
			}
		}

		public Evvinor.UI.Util.GroupingTypeToYearConverter _YearConverter = new Evvinor.UI.Util.GroupingTypeToYearConverter();
		public Evvinor.UI.Util.GroupingTypeToYearConverter YearConverter
		{
			get
			{
				return _YearConverter;
			}
		}

		public Evvinor.UI.Util.GroupingTypeToFolderConverter _FolderConverter = new Evvinor.UI.Util.GroupingTypeToFolderConverter();
		public Evvinor.UI.Util.GroupingTypeToFolderConverter FolderConverter
		{
			get
			{
				return _FolderConverter;
			}
		}

		/// <summary>
		/// Rebuilds grouping only in thumbnail mode. One group description and one matching sort in
		/// SortType direction are keyed on DatePictured, or on GroupingPath for folders, and the
		/// matching radio button is checked. With no grouping kind the items stay ungrouped and all
		/// four buttons are cleared.
		/// </summary>
		private void ChangeGroupDescription()
		{
			if (ui_listview.CurrentViewType != ViewType.Thumbnail)
			{
				return;
			}

			CollectionViewSource vs = this.FindResource("groupingSource") as CollectionViewSource;

			if (vs != null)
			{
				// DeferRefresh batches the clear and the re-add into a single refresh when the
				// block is disposed.
				using (vs.DeferRefresh())
				{
					vs.GroupDescriptions.Clear();
					vs.SortDescriptions.Clear();

					this.ui_rdbDate.IsChecked = false;
					this.ui_rdbMonth.IsChecked = false;
					this.ui_rdbYear.IsChecked = false;
					this.ui_rdbFolder.IsChecked = false;

					if (this.GroupingType == PhotoGroupingKind.Day)
					{
						vs.GroupDescriptions.Add(new PropertyGroupDescription("DatePictured", DayConverter));
						vs.SortDescriptions.Add(new SortDescription("DatePictured", SortType));
						this.ui_rdbDate.IsChecked = true;
					}
					else if (this.GroupingType == PhotoGroupingKind.Month)
					{
						vs.GroupDescriptions.Add(new PropertyGroupDescription("DatePictured", MonthConverter));
						vs.SortDescriptions.Add(new SortDescription("DatePictured", SortType));
						this.ui_rdbMonth.IsChecked = true;
					}
					else if (this.GroupingType == PhotoGroupingKind.Year)
					{
						vs.GroupDescriptions.Add(new PropertyGroupDescription("DatePictured", YearConverter));
						vs.SortDescriptions.Add(new SortDescription("DatePictured", SortType));
						this.ui_rdbYear.IsChecked = true;
					}
					else if (this.GroupingType == PhotoGroupingKind.Folder)
					{
						vs.GroupDescriptions.Add(new PropertyGroupDescription("GroupingPath", FolderConverter));
						vs.SortDescriptions.Add(new SortDescription("GroupingPath", SortType));
						this.ui_rdbFolder.IsChecked = true;
					}

				}

				// Called after the deferred refresh so the drag adorner is built for the regrouped
				// panel.
				ui_listview.CreateGroupTilePanelDragAdorner();
			}
		}


		private void ui_lsvList_SortChangedEvent(object sender, SortableListView.SortMember e)
		{
			// Sort changes with no name are ignored, and only list-mode sorts are kept. They reach
			// the settings only when SaveDevicePhotoSortMember is called.
			if (e.SortName.Length <= 0) return;

			if (ui_listview.CurrentViewType == ViewType.List)
			{
				this.ListSortType = e;
			}
		}

		private void ui_rdb_Total_Click(object sender, RoutedEventArgs e)
		{
			// Each memory type has a ui_ and a th_ radio button; all are cleared, then both of the
			// chosen pair are checked. Setting UseViewEMemoryType pushes the choice to the view
			// model through the TwoWay binding.
			this.InitialRadioBtn();
			this.ui_rdb_Total.IsChecked = true;
			this.th_ui_rdb_Total.IsChecked = true;
			this.UseViewEMemoryType = Evvinor.Plugin.DeviceCommonLib.EMemoryType.Total;
		}
		private void ui_rdb_Internal_Click(object sender, RoutedEventArgs e)
		{
			this.InitialRadioBtn();
			this.ui_rdb_Internal.IsChecked = true;
			this.th_ui_rdb_Internal.IsChecked = true;
			this.UseViewEMemoryType = Evvinor.Plugin.DeviceCommonLib.EMemoryType.Internal;
		}
		private void ui_rdb_Internal_2_Click(object sender, RoutedEventArgs e)
		{
			this.InitialRadioBtn();
			this.ui_rdb_Internal_2.IsChecked = true;
			this.th_ui_rdb_Internal_2.IsChecked = true;
			this.UseViewEMemoryType = Evvinor.Plugin.DeviceCommonLib.EMemoryType.Internal_2;
		}
		private void ui_rdb_Internal_3_Click(object sender, RoutedEventArgs e)
		{
			this.InitialRadioBtn();
			this.ui_rdb_Internal_3.IsChecked = true;
			this.th_ui_rdb_Internal_3.IsChecked = true;
			this.UseViewEMemoryType = Evvinor.Plugin.DeviceCommonLib.EMemoryType.Internal_3;
		}
		private void ui_rdb_external_1_Click(object sender, RoutedEventArgs e)
		{
			this.InitialRadioBtn();
			this.ui_rdb_external_1.IsChecked = true;
			this.th_ui_rdb_external_1.IsChecked = true;
			this.UseViewEMemoryType = Evvinor.Plugin.DeviceCommonLib.EMemoryType.External_1;
		}
		private void InitialRadioBtn()
		{
			this.ui_rdb_Total.IsChecked = false;
			this.th_ui_rdb_Total.IsChecked = false;

			this.ui_rdb_Internal.IsChecked = false;
			this.th_ui_rdb_Internal.IsChecked = false;

			this.ui_rdb_Internal_2.IsChecked = false;
			this.th_ui_rdb_Internal_2.IsChecked = false;
			this.ui_rdb_Internal_3.IsChecked = false;
			this.th_ui_rdb_Internal_3.IsChecked = false;
			this.ui_rdb_external_1.IsChecked = false;
			this.th_ui_rdb_external_1.IsChecked = false;
		}
		/// <summary>
		/// ui_MTPGrid is inset by 14 on each side that has a visible scroll bar, so it does not
		/// overlap the bars.
		/// </summary>
		private void ui_listview_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			if (e != null)
			{
				var mdl = sender as MultiDragListView;
				if (mdl != null)
				{
					ScrollViewer sc = mdl.GetScrollViewer();
					if (sc != null)
					{
						if (sc.ComputedHorizontalScrollBarVisibility == System.Windows.Visibility.Visible
							&& sc.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible)
						{
							ui_MTPGrid.Margin = new Thickness(0, 0, 14, 14);

						}
						else if (sc.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible)
						{
							ui_MTPGrid.Margin = new Thickness(0, 0, 14, 0);
						}
						else if (sc.ComputedHorizontalScrollBarVisibility == System.Windows.Visibility.Visible)
						{
							ui_MTPGrid.Margin = new Thickness(0, 0, 0, 14);
						}
						else
						{
							ui_MTPGrid.Margin = new Thickness(0, 0, 0, 0);
						}
					}
				}
			}
		}

		/// <summary>
		/// Focus moves to the list only when it becomes enabled while visible.
		/// </summary>
		private void ui_List_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue is bool && (bool)e.NewValue == true)
			{
				ListView list = sender as ListView;
				if (list != null && list.IsVisible && list.IsEnabled)
				{
					list.Focus();
				}
			}
		}

		private void ui_brdTabArea_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Reuses the size handler, which ignores its arguments, so the slider panel is
			// re-evaluated when the tab area appears or hides.
			ui_brdTabArea_SizeChanged(null, null);
		}

		/// <summary>
		/// Direction used for the thumbnail grouping sort, bound TwoWay to the view model's
		/// SortType. Each change regroups.
		/// </summary>
		public ListSortDirection SortType
		{
			get
			{
				return (ListSortDirection)GetValue(SortTypeProperty);
			}
			set
			{
				SetValue(SortTypeProperty, value);
			}
		}

		public static readonly DependencyProperty SortTypeProperty = DependencyProperty.Register(
						"SortType", typeof(ListSortDirection), typeof(DevicePhotoView),
						new PropertyMetadata(ListSortDirection.Ascending, OnSortTypeChanged));

		private static void OnSortTypeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			if (o is DevicePhotoView view)
			{
				view.ChangeGroupDescription();
			}
		}

		/// <summary>
		/// Keeps group boxes in step with the selection: nothing selected unchecks all, everything
		/// selected checks all. After a deselection, each checked box whose group is no longer
		/// fully selected is unchecked. Groups that become fully selected by additions are handled
		/// on mouse-up instead.
		/// </summary>
		private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (groupCheckBoxList == null)
				return;

			if (ui_listview.SelectedItems != null)
			{				
				if (ui_listview.SelectedItems.Count == 0)
				{
					foreach(CheckBox cb in groupCheckBoxList)
					{
						cb.IsChecked = false;
					}
				}
				else if (ui_listview.SelectedItems.Count == ui_listview.Items.Count)
				{
					foreach(CheckBox cb in groupCheckBoxList)
					{
						cb.IsChecked = true;
					}
				}
				else if (e.RemovedItems != null && e.RemovedItems.Count > 0)
				{
					foreach (CheckBox cb in groupCheckBoxList)
					{
						if (cb.IsChecked == true)
						{
							CollectionViewGroup group = cb.DataContext as CollectionViewGroup;
							if (group != null)
							{
								bool value = true;
								foreach (var item in group.Items)
								{
									value = ui_listview.SelectedItems.Contains(item);
									if (value == false)
										break;
								}

								if (cb.IsChecked != value)
									cb.IsChecked = value;
							}
						}
					}
				}
			}
		}

		private void ListView_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			// Clicks on a group box are left to GroupCheckBox_Click.
			CheckBox cb = e.OriginalSource as CheckBox;
			if(cb != null)
			{
				if (cb.DataContext is CollectionViewGroup)
					return;
			}

			if (ui_listview.SelectedItems.Count > 0 && groupCheckBoxList != null)
			{
				foreach (CheckBox check in groupCheckBoxList)
				{
					CheckSelectionOfGroupBox(check);
				}
			}
			else if(groupCheckBoxList != null)
			{
				// With nothing selected, each box goes through UncheckedGroupCheckBox. Zero
				// selected items never exceed a group's count, so this only clears item check
				// marks.
				foreach (CheckBox check in groupCheckBoxList)
				{
					UncheckedGroupCheckBox(check);
				}
			}
		}

		/// <summary>
		/// A group larger than the selection cannot be fully selected and is unchecked without
		/// scanning. Example: a 5-item group with 3 selected items. Otherwise every item is tested
		/// for membership.
		/// </summary>
		private void CheckSelectionOfGroupBox(CheckBox checkbox)
		{
			CollectionViewGroup group = checkbox.DataContext as CollectionViewGroup;

			if (group != null)
			{
				if (group.ItemCount <= ui_listview.SelectedItems.Count)
				{
					bool isAllSelected = true;
					foreach (var dr in group.Items)
					{
						if (ui_listview.SelectedItems.Contains(dr) == false)
						{
							isAllSelected = false;
							break;
						}
					}

					if (checkbox.IsChecked != isAllSelected)
						checkbox.IsChecked = isAllSelected;
				}
				else
				{
					checkbox.IsChecked = false;
				}
			}
		}

		/// <summary>
		/// Memory area shown, bound TwoWay to the view model's UseViewEMemoryType. Each change
		/// re-checks the matching radio-button pair.
		/// </summary>
		public Evvinor.Plugin.DeviceCommonLib.EMemoryType UseViewEMemoryType
		{
			get
			{
				return (Evvinor.Plugin.DeviceCommonLib.EMemoryType)GetValue(UseViewEMemoryTypeProperty);
			}
			set
			{
				SetValue(UseViewEMemoryTypeProperty, value);
			}
		}

		/// <summary>
		/// Checks both buttons of the pair for the current memory type; an unlisted type leaves
		/// every button unchanged.
		/// </summary>
		public void UseViewEMemoryTypeBack()
		{
			switch (this.UseViewEMemoryType)
			{
				case Evvinor.Plugin.DeviceCommonLib.EMemoryType.Total:
					th_ui_rdb_Total.IsChecked = true;
					ui_rdb_Total.IsChecked = true;
					break;
				case Evvinor.Plugin.DeviceCommonLib.EMemoryType.Internal:
					th_ui_rdb_Internal.IsChecked = true;
					ui_rdb_Internal.IsChecked = true;
					break;
				case Evvinor.Plugin.DeviceCommonLib.EMemoryType.Internal_2:
					th_ui_rdb_Internal_2.IsChecked = true;
					ui_rdb_Internal_2.IsChecked = true;
					break;
				case Evvinor.Plugin.DeviceCommonLib.EMemoryType.Internal_3:
					th_ui_rdb_Internal_3.IsChecked = true;
					ui_rdb_Internal_3.IsChecked = true;
					break;
				case Evvinor.Plugin.DeviceCommonLib.EMemoryType.External_1:
					th_ui_rdb_external_1.IsChecked = true;
					ui_rdb_external_1.IsChecked = true;
					break;
				default:

					break;
			}

		}

		public static readonly DependencyProperty UseViewEMemoryTypeProperty = DependencyProperty.Register(
						"UseViewEMemoryType", typeof(Evvinor.Plugin.DeviceCommonLib.EMemoryType), typeof(DevicePhotoView),
						new PropertyMetadata(Evvinor.Plugin.DeviceCommonLib.EMemoryType.Total, UseViewEMemoryTypeCall));

		private static void UseViewEMemoryTypeCall(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			if (o is DevicePhotoView view)
			{
				view.UseViewEMemoryTypeBack();
			}
		}

		public System.Windows.Style Defaultstyle;

		/// <summary>
		/// Layout mode nested in this class. Inside it the plain name ConnectionMode means this
		/// enum, so the device interface enum is always written fully qualified.
		/// </summary>
		public enum ConnectionMode
		{
			General,
			MSC,
			MTP
		}

		/// <summary>
		/// One-shot refresh request bound TwoWay to the view model's UIUpdate.
		/// </summary>
		public static readonly DependencyProperty UIUpdateProperty = DependencyProperty.Register(
						"UIUpdate",
						typeof(bool),
						typeof(DevicePhotoView),
						new PropertyMetadata(false, UIUpdateCall));

		private static void UIUpdateCall(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			if (o is DevicePhotoView view)
			{
				view.UIUpdatetBack();
			}
		}

		public bool UIUpdate
		{
			get { return (bool)GetValue(UIUpdateProperty); }
			set { SetValue(UIUpdateProperty, value); }
		}

		/// <summary>
		/// A true value queues a re-apply of the view type and grouping at Render priority. The
		/// property is then reset to false at once, before the queued work runs, so the reset
		/// reaches the view model and the next true triggers again.
		/// </summary>
		public void UIUpdatetBack()
		{
			if (UIUpdate == true)
			{
				Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
				{
					ChangeListType(ui_listview.CurrentViewType);

					ChangeGroupDescription();

				}));

				UIUpdate = false;
			}
		}	
	}
}
