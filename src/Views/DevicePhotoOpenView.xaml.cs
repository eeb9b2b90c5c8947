/*
 * Code-behind for a photo viewer that shows one image inside a scroll viewer, fits it to the
 * available space, zooms with the mouse wheel or a slider, and pans by dragging. Once the image
 * source is known, a fitted size is computed. The zoom factor multiplies that fitted size, never
 * drops below 1, and is capped at sixteen times the source size. Wheel and slider share one zoom
 * routine. A shared flag stops the slider handler from re-entering that routine and tells the
 * scroll handler to anchor on the mouse position instead of the viewport centre. When the
 * surrounding panels change size, the image is re-fitted and the view model's slide list is
 * resized.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using Evvinor.UI.Controls;

namespace Evvinor.Plugin.DevicePhoto.Views
{
	/// <summary>
	/// Interaction logic for DevicePhotoOpenView.xaml
	/// </summary>
    public partial class DevicePhotoOpenView : UserControl
    {

        /// <summary>
        /// Becomes true once PhotoViewimageInit has measured a source; until then, size changes and
        /// zooming trigger that initialisation.
        /// </summary>
        public bool bloadImage = false;
        /// <summary>
        /// Scroll viewer taken from the slide list's template on Loaded; it stays null before then
        /// or if the template has no such part.
        /// </summary>
        private ScrollViewer ui_ListBoxScrollView = null;
        private  Thickness _imageSourceMargin = new Thickness();
        /// <summary>
        /// Last pointer position, relative to this control, from which each drag step computes its
        /// incremental pan.
        /// </summary>
        private Point _imageMouseFirstPoint = new Point();
        /// <summary>
        /// Set by any zoom, so that a background resize in fit mode keeps the zoomed size instead
        /// of snapping back to the fitted size.
        /// </summary>
        private bool bBeforeimageChange = false;
        /// <summary>
        /// Size of the image source, used for actual-size mode and for the 16x zoom cap.
        /// </summary>
        private double RealImageHeight;
        private double RealImageWidth;
        /// <summary>
        /// Size that fits the source into the panel with its aspect ratio kept; a zoom factor of 1
        /// maps to this size.
        /// </summary>
        private double InitViewImageHeight;
        private double InitViewImageWidth;

        /// <summary>
        /// Size shown in fit mode: the fitted size scaled by the zoom factor.
        /// </summary>
        private double ViewImageHeight;
        private double ViewImageWidth;
        private double curMouseValue = 1;
        /// <summary>
        /// True while a zoom is being applied, so the slider handler does not rerun the zoom and
        /// the next scroll change anchors on the mouse ratios.
        /// </summary>
        private bool bwheelControll = false;
        /// <summary>
        /// Viewport centre as a fraction of the scroll extent, captured for slider zooms; it is 0
        /// on an axis that could not scroll.
        /// </summary>
        private double RealVOffsetRatio = 0;
        private double RealHOffsetRatio = 0;
        /// <summary>
        /// Pointer position as a fraction of the image size at the last wheel zoom.
        /// </summary>
        private double mouseHRatio = 0;
        private double mouseVRatio = 0;


		public DevicePhotoOpenView()
		{
			InitializeComponent();
            this.Loaded += new RoutedEventHandler(DevicePhotoOpenView_Loaded);
            // The source size is only usable once the image lays out, so the first size change
            // performs the initialisation.
            curImage.SizeChanged += new SizeChangedEventHandler(curImage_SizeChanged);
		}

        private void curImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!bloadImage)
            {
                /// First Loading Time
                this.PhotoViewimageInit();
            }
        }
        /// <summary>
        /// Dynamic external load data
        /// </summary>
        private void DevicePhotoOpenView_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing stops the handlers below from being attached a second time if the
            // control is loaded again.
            this.Loaded -= new RoutedEventHandler(DevicePhotoOpenView_Loaded);

            ui_ListBoxScrollView = this.SlidePhotoList.Template.FindName("ui_sliderPoint", this.SlidePhotoList) as ScrollViewer;

            
            curImagePanel.SizeChanged += new SizeChangedEventHandler(curImagePanel_SizeChanged);
            curImage.MouseLeftButtonDown += new MouseButtonEventHandler(curImage_MouseLeftButtonDown);
            curImage.MouseMove += new MouseEventHandler(curImage_MouseMove);
            curImage.MouseLeftButtonUp += new MouseButtonEventHandler(curImage_MouseLeftButtonUp);
            this.ui_ScrollImageCtr.ScrollChanged += new ScrollChangedEventHandler(ui_ScrollImageCtr_ScrollChanged);
            pnl_BGColor.SizeChanged += new SizeChangedEventHandler(pnl_BGColor_SizeChanged);

        }

        /// <summary>
        /// init
        /// </summary>
        public void PhotoViewimageInit()
        {
             // The slider is reset before the early returns, so it reads 1 even when no source is
             // set.
             this.ui_SliderZoom.Value = 1;
             if (curImage == null) return;

            if (curImage.Source == null) return;
            // The image starts at source size, and CalcImageInitialize shrinks it only when it
            // does not fit, so afterwards curImage holds the fitted size.
            curImage.Height = curImage.Source.Height;
            curImage.Width = curImage.Source.Width;
            RealImageHeight = curImage.Source.Height;
            RealImageWidth = curImage.Source.Width;
            if ((RealImageHeight <= 0) && (RealImageWidth <= 0)) return;

            this.curMouseValue = 1;
            bBeforeimageChange = false;

            bloadImage = true;

            this.CalcImageInitialize();
            // Records the fitted size as the zoom-1 view size that fit mode shows.
            this.ViewImageHeight = curImage.Height;
            this.ViewImageWidth = curImage.Width;

            DevicePhotoOpenViewVM model = this.DataContext as DevicePhotoOpenViewVM;
            if (model != null)
            {
                // IsFitImage false shows the source at actual size; true shows the fitted size
                // just recorded.
                if (!model.IsFitImage)
                {
                    this.FixorActualImage(false);
                }
                else
                {
                    this.FixorActualImage(true);
                }
            }

        }

        /// <summary>
        /// set fit image size
        /// </summary>
        private void pnl_BGColor_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Ignored until an image has been initialised, because there is no source size to fit
            // before then.
            if (!bloadImage) return;
            CalcImageInitialize();
            DevicePhotoOpenViewVM model = this.DataContext as DevicePhotoOpenViewVM;
            if (model != null)
            {
                if (!model.IsFitImage)
                {
                    this.FixorActualImage(false);
                }
                else if(!bBeforeimageChange)
                {
                    curImage.Height = InitViewImageHeight;
                    curImage.Width = InitViewImageWidth;
                }
                else
                {
                    this.FixorActualImage(true);
                }

            }

        }

        private void curImageoutPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DevicePhotoOpenViewVM model = this.DataContext as DevicePhotoOpenViewVM;
            if (model != null)
            {
                // The slide list gets the list's Width when the thumbnail strip is wider than the
                // list, otherwise the strip's width, together with the background width less 8.
                if (ui_ImageThumbnail.ActualWidth > SlidePhotoList.ActualWidth)
                {
                    model.initAniSlideList(SlidePhotoList.Width, pnl_BGColor.ActualWidth-8);
                }
                else
                {
                    model.initAniSlideList(ui_ImageThumbnail.ActualWidth, pnl_BGColor.ActualWidth-8);
                }
            }
        }
        private void FIXBtn_Click(object sender, RoutedEventArgs e)
        {
            // Reapplies whichever mode the view model currently reports.
            DevicePhotoOpenViewVM model = this.DataContext as DevicePhotoOpenViewVM;
            if (model != null)
            {
                if (!model.IsFitImage)
                {

                    this.FixorActualImage(false);
                }
                else
                {
                    this.FixorActualImage(true);
                }
            }
        }

        /// <summary>
        /// CalcImageInitialize
        /// </summary>
        private void  CalcImageInitialize()
        {
            // Width available to the image: the outer panel less both navigation buttons and a
            // further 114 units.
            double calWidt = curImageoutPanel.ActualWidth - (this.ui_PrevImageBtn.ActualWidth + this.ui_nextImageBtn.ActualWidth);
            calWidt -= 114;
       
            // Example: a 4000x3000 source with panel height 600 and width 700 is scaled by 0.2 to
            // 800x600, which is still too wide, so a further 0.875 gives 700x525.
            if ((RealImageHeight > this.curImagePanel.ActualHeight) || (RealImageWidth > calWidt))
            {
                if (RealImageHeight > this.curImagePanel.ActualHeight)
                {
                    double diffHeight = this.curImagePanel.ActualHeight / RealImageHeight;
                    this.curImage.Height = RealImageHeight * diffHeight;
                    this.curImage.Width = RealImageWidth * diffHeight;
                    if (curImage.Width > calWidt)
                    {
                        double diffWidth = calWidt / curImage.Width;
                        curImage.Height *= diffWidth;
                        curImage.Width *= diffWidth;
                    }
                    

                }
                else
                {
                    double diffWidth = calWidt / RealImageWidth;
                    this.curImage.Height = RealImageHeight * diffWidth;
                    this.curImage.Width = RealImageWidth * diffWidth;
                    if (curImage.Height > this.curImagePanel.ActualHeight)
                    {
                         double diffHeight = this.curImagePanel.ActualHeight / curImage.Height;
                        curImage.Height *= diffHeight;
                        curImage.Width *= diffHeight;
                    }

                }
                InitViewImageHeight = curImage.Height;
                InitViewImageWidth = curImage.Width;
            }
            else
            {
                // An image that already fits keeps its source size as the fitted size.
                InitViewImageHeight = RealImageHeight;
                InitViewImageWidth = RealImageWidth;
            }



            this.ui_SliderZoom.Minimum = 1;
            // The maximum is the factor at which the fitted size reaches 16 times the source: a
            // 3000-high source fitted to 525 gives about 91.4, with large steps of a sixth and
            // small steps of a twentieth of the range.
            this.ui_SliderZoom.Maximum = RealImageHeight * 16 / InitViewImageHeight;
            this.ui_SliderZoom.LargeChange = (ui_SliderZoom.Maximum - ui_SliderZoom.Minimum) / 6;
            this.ui_SliderZoom.SmallChange = (ui_SliderZoom.Maximum - ui_SliderZoom.Minimum) / 20;
            // Restores the current zoom factor within the new range.
            this.ui_SliderZoom.Value = curMouseValue;

        }

        /// <summary>
        /// init image
        /// </summary>
        private void FixorActualImage(bool IsFitImage)
        {
            if (!IsFitImage)
            {
                this.curImage.Height = RealImageHeight;
                this.curImage.Width = RealImageWidth;
            }
            else
            {
                // Fit mode uses the last view size, so it brings back any zoom rather than the
                // plain fitted size.
                this.curImage.Height = ViewImageHeight;
                this.curImage.Width = ViewImageWidth ;
            }

        }

        /// <summary>
        /// curImagePanel_SizeChanged
        /// </summary>
        private void curImagePanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.InitView();
            DevicePhotoOpenViewVM model = this.DataContext as DevicePhotoOpenViewVM;
            if (model != null)
            {
                if (ui_ImageThumbnail.ActualWidth > SlidePhotoList.ActualWidth)
                {
                    model.initAniSlideList(this.SlidePhotoList.Width, this.pnl_BGColor.ActualWidth-8);
                }
                else
                {
                    model.initAniSlideList(ui_ImageThumbnail.ActualWidth, this.pnl_BGColor.ActualWidth-8);
                }
            }
        }

        /// <summary>
        /// Init VIew
        /// </summary>
        public void InitView()
        {
            this.curImage.Margin = new Thickness(0, 0, 0, 0);

        }


        /// <summary>
        /// mouse move
        /// </summary>
        private void curImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only a drag that started on the image releases capture and restores the cursor.
            if (e.MouseDevice.Captured == curImage)
            {
                e.MouseDevice.Capture(null);
                this.Cursor = Cursors.Arrow;
            }

        }

        private void curImage_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.MouseDevice.Captured == curImage) && (e.LeftButton == MouseButtonState.Pressed))
            {
                Point diff = new Point();
                // Previous minus current position, so moving the pointer right scrolls left and
                // the image follows the pointer.
                diff.X = (_imageMouseFirstPoint.X - e.GetPosition(this).X);
                diff.Y = (_imageMouseFirstPoint.Y - e.GetPosition(this).Y);

                this.ui_ScrollImageCtr.ScrollToVerticalOffset(this.ui_ScrollImageCtr.VerticalOffset + diff.Y);
                this.ui_ScrollImageCtr.ScrollToHorizontalOffset(this.ui_ScrollImageCtr.HorizontalOffset + diff.X);
                // Moving the reference point forward makes each move apply only the change since
                // the previous event.
                _imageMouseFirstPoint = e.GetPosition(this);

            }

        }



        private void curImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            this.Cursor = Cursors.Hand;
            // Capture keeps move and release events on the image even after the pointer leaves it.
            e.MouseDevice.Capture(curImage);
            _imageMouseFirstPoint = e.GetPosition(this);
            _imageSourceMargin = curImage.Margin;
        }

        /// <summary>
        /// Scroll키 이동 비활성화
        /// </summary>
        private void SlidePhotoList_scroll_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// 좌우키 비활성화
        /// </summary>
        private void ui_StupidSlider_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        public void FocusClosed()
        {
            this.SlidePhotoList.Focus();
        }

        public void MoveScrollViewOffset(double OffsetValue)
        {
            // Does nothing until Loaded has found the list's scroll viewer.
            if (ui_ListBoxScrollView != null)
                this.ui_ListBoxScrollView.ScrollToHorizontalOffset(OffsetValue);
        }



        /// <summary>
        /// Shared zoom routine: a real wheel event passes e, and the slider passes null after
        /// storing the new factor in curMouseValue.
        /// </summary>
        private void UserControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!bloadImage)
            {
                /// First Loading Time
                this.PhotoViewimageInit();
            }

            if (e != null)
                e.Handled = true;

            DevicePhotoOpenViewVM model = this.DataContext as DevicePhotoOpenViewVM;
            if (model != null)
            {
                if (!model.IsFitImage)
                {
                    // Zooming switches to fit mode, because zoom scales the view size that fit
                    // mode shows.
                    model.IsFitImage = true;
                    this.FixorActualImage(true);
                }
            }


            if (e != null)
            {
                // Adds Delta / 240 per event, so one standard 120 notch changes the factor by 0.5.
                curMouseValue += (e.Delta / 1200.0) * 5;
            }


            if (this.curMouseValue < 1)
                this.curMouseValue = 1;

            this.bBeforeimageChange = true;

            if (e != null)
            {
                // Pointer position as a fraction of the pre-zoom image; for example, x 350 in a
                // 700-wide image gives 0.5.
                Point mousePoint = e.GetPosition(this.curImage);
                this.mouseHRatio = (mousePoint.X / (this.curImage.Width));
                this.mouseVRatio = (mousePoint.Y / (this.curImage.Height));

            }
            else
            {
                if (this.ui_ScrollImageCtr.ScrollableHeight == 0)
                {
                    this.RealVOffsetRatio = 0;
                }
                else
                {
                    // Fraction of the extent at the viewport centre: viewport 600, offset 300 and
                    // extent 1200 give 0.5.
                    this.RealVOffsetRatio = ((this.ui_ScrollImageCtr.ViewportHeight / 2) + this.ui_ScrollImageCtr.VerticalOffset) / (this.ui_ScrollImageCtr.ExtentHeight);
                }

                if (this.ui_ScrollImageCtr.ScrollableWidth == 0)
                {
                    this.RealHOffsetRatio = 0;
                }
                else
                    this.RealHOffsetRatio = ((this.ui_ScrollImageCtr.ViewportWidth / 2) + this.ui_ScrollImageCtr.HorizontalOffset) / (this.ui_ScrollImageCtr.ExtentWidth);

            }

            // Raised before the slider is updated, so the slider's ValueChanged handler returns
            // instead of re-entering this method.
            this.bwheelControll = true;
            curImage.Height = this.InitViewImageHeight * curMouseValue;
            curImage.Width = this.InitViewImageWidth * curMouseValue;

            // Caps the size at 16x the source: with source height 3000 and fitted height 525, a
            // factor of 100 would give 52500, so the height becomes 48000 and the factor about
            // 91.4.
            if ((curImage.Height > RealImageHeight * 16) || (curImage.Width > RealImageWidth * 16))
            {
                curImage.Height = RealImageHeight * 16;
                curImage.Width = RealImageWidth * 16;
                curMouseValue = curImage.Height / InitViewImageHeight;
            }

            this.ViewImageHeight = curImage.Height;
            this.ViewImageWidth = curImage.Width;

            // When the slider already holds this factor, no ValueChanged follows and the flag is
            // cleared here; otherwise it stays set until the next scroll change uses the mouse
            // ratios.
            if (curMouseValue == this.ui_SliderZoom.Value)
            {
                this.bwheelControll = false;
                return;
            }
            else
                this.ui_SliderZoom.Value = curMouseValue;

        }

        private void ScrollToPosition(double verticalOffset,double horizontalOffset)
        {
            this.ui_ScrollImageCtr.ScrollToHorizontalOffset(horizontalOffset);
            this.ui_ScrollImageCtr.ScrollToVerticalOffset(verticalOffset);
            
        }

        private void ui_SliderZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Ignores changes that do nothing and changes made by the zoom routine itself.
            if (e.NewValue == e.OldValue) return;
            if (bwheelControll) return;

            // The factor is stored first, then the zoom routine runs without an event and takes
            // the viewport-centre path.
            this.curMouseValue = e.NewValue;
            this.UserControl_MouseWheel(null,null);
        }

        /// <summary>
        /// ui_ScrollImageCtr_ScrollChanged
        /// </summary>
        private void ui_ScrollImageCtr_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // 마우스 버튼을 눌러 이동할 때는 반응하지 않는다.
            if ((Mouse.Captured == curImage) && (Mouse.LeftButton == MouseButtonState.Pressed)) return;


            // Outside a wheel zoom, the view is held at the stored centre ratios, or centred when
            // either ratio is 0.
            if (!this.bwheelControll)
            {

                double scrollableHeight = this.ui_ScrollImageCtr.ScrollableHeight;
                double scrollableWidth = this.ui_ScrollImageCtr.ScrollableWidth;

                if (RealVOffsetRatio > 0 && RealHOffsetRatio > 0)
                    this.ScrollToPosition((scrollableHeight * RealVOffsetRatio),
                                          scrollableWidth * RealHOffsetRatio);
                else this.ScrollToPosition(scrollableHeight / 2, scrollableWidth / 2);
                return;
            }
            else
            {
                double scrollableHeight = this.ui_ScrollImageCtr.ScrollableHeight;
                double scrollableWidth = this.ui_ScrollImageCtr.ScrollableWidth;

                if (e != null)
                    this.ScrollToPosition(scrollableHeight * this.mouseVRatio, scrollableWidth * this.mouseHRatio);


                // Cleared so that later scroll changes take the centre branch.
                this.bwheelControll = false;
            }
        }




    }
}
