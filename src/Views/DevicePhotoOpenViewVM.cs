using System.Collections;
using System.Data;
using System.Windows;
using System.Windows.Input;
using Evvinor.MVVM;

namespace Evvinor.Plugin.DevicePhoto.Views
{
    /// <summary>
    /// The viewer's view model: the photos as the list shows them, the current one, and the viewer's commands.
    /// </summary>
    public class DevicePhotoOpenViewVM : ViewModelBase
    {
        // The width of a picture in the strip, as DevicePhotoOpenView.xaml sets it.
        private const double SlideItemWidth = 72;

        private DevicePhotoOpenView _view;
        private DevicePhotoVM _owner;
        private int _currentIndex;
        private bool _isFitImage = true;
        private double _listWidth;
        private double _panelWidth;

        public DevicePhotoOpenViewVM(DevicePhotoOpenView view, DevicePhotoVM owner, IList photoList, int currentIndex)
        {
            _view = view;
            _owner = owner;
            _currentIndex = currentIndex;
            PhotoList = photoList;

            PrevCommand = new RelayCommand(sender => CurrentIndex--, sender => CurrentIndex > 0);
            NextCommand = new RelayCommand(sender => CurrentIndex++, sender => CurrentIndex < PhotoList.Count - 1);
            SaveCommand = new RelayCommand(sender => _owner.SaveCommand.Execute(new ArrayList() { PhotoList[CurrentIndex] }), null);
            CloseCommand = new RelayCommand(window => ((Window)window).Close(), null);
        }

        public IList PhotoList { get; private set; }

        /// <summary>The current photo's place in PhotoList; a change shows that photo, sized as on first load.</summary>
        public int CurrentIndex
        {
            get { return _currentIndex; }
            set
            {
                if (value < 0 || value >= PhotoList.Count || value == _currentIndex)
                {
                    return;
                }
                _currentIndex = value;
                OnPropertyChanged("CurrentIndex");
                OnPropertyChanged("CurrentImagePath");

                _view.bloadImage = false;
                _view.PhotoViewimageInit();
                initAniSlideList(_listWidth, _panelWidth);
            }
        }

        public string CurrentImagePath
        {
            get { return ((DataRowView)PhotoList[_currentIndex])["FilePath"].ToString(); }
        }

        /// <summary>The FIX toggle: the picture fitted to the panel, else at its actual size.</summary>
        public bool IsFitImage
        {
            get { return _isFitImage; }
            set
            {
                _isFitImage = value;
                OnPropertyChanged("IsFitImage");
            }
        }

        public ICommand PrevCommand { get; private set; }
        public ICommand NextCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand CloseCommand { get; private set; }

        /// <summary>Scrolls the strip so that the current picture stands in the middle of the panel.</summary>
        public void initAniSlideList(double listWidth, double panelWidth)
        {
            _listWidth = listWidth;
            _panelWidth = panelWidth;
            double viewWidth = listWidth < panelWidth ? listWidth : panelWidth;
            _view.MoveScrollViewOffset((_currentIndex + 0.5) * SlideItemWidth - viewWidth / 2);
        }
    }
}
