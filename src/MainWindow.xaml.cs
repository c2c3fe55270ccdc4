/*
 * Hosts the main window of a WPF tool that shows, for one port at a time, a tree of bridges and
 * displays read from m_gfxFunc.m_builder.topologyList. The user picks a port, toggles displays,
 * and applies a configuration once exactly three displays are active. Sizing hooks
 * WM_GETMINMAXINFO. It picks the screen the window overlaps most, caps the window to that screen's
 * work area, and switches between landscape and portrait layouts. Window placement is saved to
 * settings on close with one position per orientation, and restored at start. Display changes and
 * message 32893 start 300 ms one-shot timers that re-run Init and UpdateDPTopology. Requests are
 * made by setting selectedPort, IsServiceReq and GfxUIDPTopologyInstance on topologyList, and its
 * StatesChanged event is forwarded to m_gfxFunc.callServiceLayer.
 */
namespace DPTopologyApp
{
    using GfxUIMetro;
    using MetroIntelGenericUIFramework.Common;
    using MetroIntelGenericUIFramework.CustomControls;
    using MetroIntelGenericUIFramework.UserControls;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using RECT = System.Windows.Rect;
    using Screen = System.Windows.Forms.Screen;

        /// <summary>
        /// Interaction logic for MainWindow.xaml.
        /// </summary>
        public partial class MainWindow : MetroStyledWindow
        {
            /// <summary>
            /// One-shot timer started by WndProc on message 32893. Its tick stops it before
            /// refreshing, so several messages within one 300 ms interval lead to a single refresh.
            /// </summary>
            DispatcherTimer DPTopologyRefreshTimer = new DispatcherTimer();
            /// <summary>
            /// Backing list for the tree view. GetDPTopology clears and refills this same instance,
            /// so the ItemsSource assigned once in UpdateDPTopology keeps showing the current tree.
            /// </summary>
            private ObservableCollection<CNode> _nodes = new ObservableCollection<CNode>();
            /// <summary>
            /// Active display count the Apply button requires. DisplayClicked warns when the count
            /// is above it, and port_Checked and DisplayClicked enable Apply only when the count
            /// equals it.
            /// </summary>
            private const int MAXACTIVEDISPLAYS = 3;
            /// <summary>
            /// WM_DISPLAYCHANGE. WndProc uses it to schedule a topology refresh through
            /// RefreshTimer.
            /// </summary>
            private const int WM_DISPLAYCHANGE = 126;
            /// <summary>
            /// ShowWindow command values. OnSourceInitialized replaces a stored minimized state
            /// with the normal state, so the window never reopens minimized.
            /// </summary>
            private const int SwShownormal = 1;
            private const int SwShowminimized = 2;
            /// <summary>
            /// Static and shared state. SetMinMaxSize and GetWPFrom write it, and GetGWPFrom reads
            /// it on close to decide which orientation slot receives the current normal position.
            /// </summary>
            public static bool IsLandscape = true;
            /// <summary>
            /// Set when WndProc schedules a refresh for WM_DISPLAYCHANGE. It is cleared by
            /// OnElapsed_RefreshTimer, or by ProcessDisplayChange if starting the timer throws.
            /// Display-change messages that arrive while it is set are ignored.
            /// </summary>
            private bool IsDCInProcess = false;
            /// <summary>
            /// Zero-based index into topologyList.topologyList and the port1 to port4 buttons.
            /// topologyList.selectedPort holds the same choice one-based, with 0 meaning none.
            /// Example: checking port3 gives selectedPortIndex 2 and selectedPort 3.
            /// </summary>
            private int selectedPortIndex;
            /// <summary>
            /// One-shot 300 ms timer for display changes. Its tick stops it, refreshes the
            /// topology, resizes the scroll viewer and clears IsDCInProcess.
            /// </summary>
            private DispatcherTimer RefreshTimer = new DispatcherTimer();

            // Singleton instance of the low-level functionality class
            public static gfxFunc m_gfxFunc;

            //App bar buttons
            private AppBarButton applyButton;
            /// <summary>
            /// Created in the constructor. appBar_AppButtonClick identifies them by comparing the
            /// clicked button's Tag with the same localized resource strings used as their labels.
            /// </summary>
            private AppBarButton zoomInButton;
            private AppBarButton zoomOutButton;
            private AppBarButton getDisplayNamesButton;
            /// <summary>
            /// Four images per button, in the order rest, hover, pressed and disabled, as filled in
            /// by the constructor.
            /// </summary>
            private readonly ObservableCollection<ImageSource> _zoomInButtonImages;
            private readonly ObservableCollection<ImageSource> _zoomOutButtonImages;
            private readonly ObservableCollection<ImageSource> _GetDisplayNameButtonImages;

            /// <summary>
            /// Percent values set in the constructor to 50, 200 and 100. ZoomView divides a percent
            /// by 100, so 150 would scale the tree to 1.5.
            /// </summary>
            private int ZoomMinimum;
            private int ZoomMaximum;
            private int ZoomValue;

            /// <summary>
            /// Reloaded from Screen.AllScreens on every GetScreen call, so monitors added or
            /// removed since the previous call are taken into account.
            /// </summary>
            private volatile Screen[] screens;

            //Initial size of the tree view group box
            private double treeGrpBoxHeight;
            /// <summary>
            /// Group box size captured by InitTreeViewer once the window is laid out. Zoom out is
            /// refused once the box is smaller than this size.
            /// </summary>
            private double treeGrpBoxWidth;

            //Global Variables
            private double dpiX = 1.0, dpiY = 1.0;

            //Collection to store Monitor Information
            private readonly List<MonitorInfo> monitorList = new List<MonitorInfo>();
            /// <summary>
            /// Kept from startup to close. GetWPFrom stores the slot of the orientation not being
            /// restored, and GetGWPFrom overwrites only the current orientation's slot, so the
            /// saved settings keep a position for both landscape and portrait.
            /// </summary>
            private GfxWindowProperties gfxWindowProperties = default(GfxWindowProperties);
            /// <summary>
            /// Unscaled minimum window height and width. The constructor may replace them with
            /// registry values (with a floor of 800×600). GetScreen, SetMinMaxSize and the
            /// OnSourceInitialized fallback read them, swapping the two in portrait.
            /// </summary>
            private readonly double setMinHeightFromRegistry = 768;
            private readonly double setMinWidthFromRegistry = 1024;

            /// <summary>
            /// Used in DPTopologyWindowLoaded to signal the named event "UI Launched" once setup
            /// has finished.
            /// </summary>
            [DllImport("kernel32.dll")]
            public static extern IntPtr OpenEvent(uint dwDesiredAccess, bool bInheritHandle, string lpName);

            [DllImport("kernel32.dll")]
            public static extern IntPtr SetEvent(IntPtr hEvent);

            [DllImport("kernel32.dll")]
            public static extern bool CloseHandle(IntPtr hObject);

            /// <summary>
            /// SetWindowPlacement restores the window in OnSourceInitialized, after length has been
            /// set to the structure size. GetWindowPlacement reads the placement in OnClosing.
            /// </summary>
            [DllImport("user32.dll")]
            private static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WindowProperties lpwndpl);

            [DllImport("user32.dll")]
            private static extern bool GetWindowPlacement(IntPtr hWnd, out WindowProperties lpwndpl);

            /// <summary>
            /// This overload takes a MONITORINFO as passed and serves the fallback in
            /// WmGetMinMaxInfo when no enumerated monitor matches the chosen screen. The ref
            /// MonitorInfo overload below serves the matched path and MonitorEnum.
            /// </summary>
            [DllImport("user32")]
            internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

            /// <summary>
            /// Calls MonitorEnum once per monitor. With a null device context and a null clip
            /// rectangle, every monitor of the desktop is enumerated.
            /// </summary>
            [DllImport("user32.dll")]
            private static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumDelegate lpfnEnum, IntPtr dwData);

            [DllImport("user32.dll")]
            private static extern bool GetMonitorInfo(IntPtr hmon, ref MonitorInfo mi);

            /// <summary>
            /// WmGetMinMaxInfo passes flag 2, named DefaultToNearest there, so a window lying on no
            /// monitor still gets the nearest monitor's handle.
            /// </summary>
            [DllImport("User32", EntryPoint = "MonitorFromWindow")]
            internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

            /// <summary>
            /// Root collection of the tree. The setter raises PropertyChanged; GetDPTopology
            /// assigns a new collection only when this is null and otherwise clears it in place.
            /// </summary>
            public ObservableCollection<CNode> Nodes
            {
                get
                {
                    return _nodes; 
                }
                set 
                {
                    _nodes = value;
                    OnPropertyChanged("Nodes");
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// The handler is copied to a local before the null check, so a subscriber removed
            /// between the check and the call cannot cause a null invocation.
            /// </summary>
            protected void OnPropertyChanged(string propertyName)
            {
                PropertyChangedEventHandler handler = this.PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Windows Procedure
            /// </summary>
            private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
            {
                // Hooked in OnSourceInitialized. Only WM_GETMINMAXINFO is acted on. handled stays
                // false, so WPF and the default window procedure still process the message, now
                // carrying the limits written back into lParam.
                switch (msg)
                {
                    case (int)WM.GETMINMAXINFO:
                        WmGetMinMaxInfo(hwnd, lParam);
                        handled = false;
                        break;

                    default:
                        break;
                }
                return IntPtr.Zero;
            }

            /// <summary>
            /// Returns the screen the window overlaps most. First the minimums shrink to fit the
            /// smallest working area, normalized to landscape. A rectangle with that capped size is
            /// then placed at the window's top-left, and each screen is scored by its overlap
            /// through corner and center tests. If no screen passes any test, screen 0 is returned.
            /// </summary>
            private Screen GetScreen()
            {
                screens = Screen.AllScreens;
                // The logical WPF size and position are multiplied by the DPI scale so they
                // compare with the device-pixel working areas that Screen reports.
                Utils.GetDPI(ref dpiX, ref dpiY);
                double _width = Application.Current.MainWindow.ActualWidth * dpiX;
                double _height = Application.Current.MainWindow.ActualHeight * dpiY;

                double minWidth = setMinWidthFromRegistry;
                double minHeight = setMinHeightFromRegistry;

                bool landscapeArea;

                // Each working area is normalized to landscape, with the longer side taken as
                // width. The minimums then shrink to the smallest screen. Example: 1024×768
                // minimums with screens of 1920×1040 and 1080×1880 give 1920×1040 and 1880×1080,
                // so the minimums stay 1024×768. A 1280×720 screen would lower minHeight to 720.
                foreach (Screen item in screens)
                {
                    landscapeArea = item.WorkingArea.Width > item.WorkingArea.Height;
                    int _monitorWidth = !landscapeArea ? item.WorkingArea.Height : item.WorkingArea.Width;
                    int _monitorHeight = !landscapeArea ? item.WorkingArea.Width : item.WorkingArea.Height;

                    if (_monitorWidth < minWidth)
                    {
                        minWidth = _monitorWidth;
                    }
                    if (_monitorHeight < minHeight)
                    {
                        minHeight = _monitorHeight;
                    }
                }

                bool _isLandscape;

                double _minWidth;
                double _minHeight;


                // The window size is capped by those minimums, with the two minimums swapped when
                // the window is taller than wide. Example: a 1200×800 window gives 1024×768. A
                // 700×1100 window gives _minWidth 700 and _minHeight 1024.
                _isLandscape = _width > _height;
                if (_isLandscape)
                {
                    _minWidth = (_width < minWidth) ? _width : minWidth;
                    _minHeight = (_height < minHeight) ? _height : minHeight;
                }
                else
                {
                    _minWidth = (_width < minHeight) ? _width : minHeight;
                    _minHeight = (_height < minWidth) ? _height : minWidth;
                }

                double windowMaxWidth;
                double windowMaxHeight;

                // For the 700×1100 example, the test rectangle is 1024 wide and 700 high. For the
                // 1200×800 example, it is 1024×768.
                windowMaxWidth = (_isLandscape) ? _minWidth : _minHeight;
                windowMaxHeight = (_isLandscape) ? _minHeight : _minWidth;

                double windowMinX;
                double windowMinY;
                double windowMaxX;
                double windowMaxY;
                double windowCenterX;
                double windowCenterY;
                double maxArea;
                double area;
                int selectedIndex;
                double intersectRight, intersectLeft, intersectBottom, intersectTop;

                // The rectangle starts at the window's scaled top-left corner. Its center is used
                // only by the fallback test further down.
                windowMinX = Application.Current.MainWindow.Left * dpiX;
                windowMaxX = windowMinX + windowMaxWidth;
                windowMinY = Application.Current.MainWindow.Top * dpiY;
                windowMaxY = windowMinY + windowMaxHeight;
                windowCenterX = windowMinX + ((windowMaxX - windowMinX) / 2);
                windowCenterY = windowMinY + ((windowMaxY - windowMinY) / 2);

                maxArea = 0;
                selectedIndex = 0;

                // For each screen, the clipped intersection edges are computed first. The screen
                // scores only if one corner of the rectangle lies inside it, tried top-left,
                // top-right, bottom-left and bottom-right; the first corner that matches sets the
                // area. Example: rectangle (100,100)-(1124,868) on screen (0,0)-(1920,1040)
                // matches at top-left with area 1024×768 = 786432.
                for (int i = 0; i < screens.Length; i++)
                {
                    bool isIntersect = false;
                    int _rClientRight = screens[i].WorkingArea.Right;
                    int _rClientLeft = screens[i].WorkingArea.Left;
                    int _rClientBottom = screens[i].WorkingArea.Bottom;
                    int _rClientTop = screens[i].WorkingArea.Top;

                    intersectRight = (windowMaxX < _rClientRight) ? windowMaxX : _rClientRight;
                    intersectBottom = (windowMaxY < _rClientBottom) ? windowMaxY : _rClientBottom;
                    intersectLeft = (windowMinX > _rClientLeft) ? windowMinX : _rClientLeft;
                    intersectTop = (windowMinY > _rClientTop) ? windowMinY : _rClientTop;

                    //check for corners points inside any of the monitor ,
                    //if yes, calculate intersection area & selet index
                    if (windowMinX >= _rClientLeft && windowMinX <= _rClientRight && windowMinY >= _rClientTop && windowMinY <= _rClientBottom)
                    {
                        isIntersect = true;
                        area = (intersectRight - windowMinX) * (intersectBottom - windowMinY);
                        if (area > maxArea)
                        {
                            maxArea = area;
                            selectedIndex = i;
                        }
                    }

                    if (!isIntersect)
                    {
                        // Top-right corner, tried only when the top-left corner missed this
                        // screen. The overlap therefore runs from the screen's left edge, or the
                        // window's left if larger, to the window's right edge.
                        if (windowMaxX >= _rClientLeft && windowMaxX <= _rClientRight && windowMinY >= _rClientTop && windowMinY <= _rClientBottom)
                        {
                            isIntersect = true;
                            area = (windowMaxX - intersectLeft) * (intersectBottom - windowMinY);
                            if (area > maxArea)
                            {
                                maxArea = area;
                                selectedIndex = i;
                            }
                        }
                    }

                    if (!isIntersect)
                    {
                        // Bottom-left corner, tried only when both top corners missed. The overlap
                        // height is measured up from the window's bottom edge to the clipped top.
                        if (windowMinX >= _rClientLeft && windowMinX <= _rClientRight && windowMaxY >= _rClientTop && windowMaxY <= _rClientBottom)
                        {
                            isIntersect = true;
                            area = (intersectRight - windowMinX) * (windowMaxY - intersectTop);
                            if (area > maxArea)
                            {
                                maxArea = area;
                                selectedIndex = i;
                            }
                        }
                    }
                    if (!isIntersect)
                    {
                        // Bottom-right corner, the last corner test. Both overlap sides are
                        // measured back from the window's right and bottom edges.
                        if (windowMaxX >= _rClientLeft && windowMaxX <= _rClientRight && windowMaxY >= _rClientTop && windowMaxY <= _rClientBottom)
                        {
                            isIntersect = true;
                            area = (windowMaxX - intersectLeft) * (windowMaxY - intersectTop);
                            if (area > maxArea)
                            {
                                maxArea = area;
                                selectedIndex = i;
                            }
                        }
                    }

                    //check for center points inside any of the monitor ,
                    //if yes, calculate intersection area & selet index
                    if (!isIntersect)
                    {
                        // When no corner lies on this screen, an edge midpoint or the center point
                        // inside it still lets the full clipped intersection count. This covers a
                        // rectangle that straddles the screen with all four corners outside it.
                        if (((windowCenterX >= _rClientLeft && windowCenterX <= _rClientRight && windowMinY >= _rClientTop && windowMinY <= _rClientBottom) ||
                            (windowCenterX >= _rClientLeft && windowCenterX <= _rClientRight && windowMaxY >= _rClientTop && windowMaxY <= _rClientBottom)) ||
                            ((windowMinX >= _rClientLeft && windowMinX <= _rClientRight && windowCenterY >= _rClientTop && windowCenterY <= _rClientBottom) ||
                            (windowMaxX >= _rClientLeft && windowMaxX <= _rClientRight && windowCenterY >= _rClientTop && windowCenterY <= _rClientBottom) ||
                            (windowCenterX >= _rClientLeft && windowCenterX <= _rClientRight && windowCenterY >= _rClientTop && windowCenterY <= _rClientBottom)))
                        {
                            area = (intersectRight - intersectLeft) * (intersectBottom - intersectTop);

                            if (area > maxArea)
                            {
                                maxArea = area;
                                selectedIndex = i;
                            }
                        }
                    }
                }
                // Ties keep the earlier screen, because only a strictly larger area replaces the
                // current choice.
                return screens[selectedIndex];
            }

            #region Window Internal Helper Methods

            /// <summary>
            /// Monitor Enumeration Callback function
            /// </summary>
            private bool MonitorEnum(IntPtr hMonitor, IntPtr hdcMonitor, ref RECT lprcMonitor, IntPtr dwData)
            {
                // size must hold the structure size before GetMonitorInfo fills it. Returning
                // false from this callback ends EnumDisplayMonitors, so a monitor whose info
                // cannot be read stops the listing of any monitors after it.
                MonitorInfo monitorInfo = new MonitorInfo();
                monitorInfo.size = (uint)Marshal.SizeOf(monitorInfo);
                bool result = GetMonitorInfo(hMonitor, ref monitorInfo);
                if (result)
                {
                    monitorList.Add(monitorInfo);
                }
                return result;
            }

            /// <summary>
            /// Returns the monitorList field itself, cleared and refilled on each call, so a list
            /// obtained earlier changes on the next call.
            /// </summary>
            private List<MonitorInfo> GetAllMonitors()
            {
                monitorList.Clear();
                EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, MonitorEnum, IntPtr.Zero);
                return monitorList;
            }
            #region Min/Max
            /// <summary>
            /// Invoked due to call of Window::GetMinMaxInfo function.
            /// Handles and saves information about monitor, applies size,position to window for maximised & maximised states.
            /// Triggered whenever changes display or toggles the maximum size and position of the window
            /// </summary>
            private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
            {
                const int DefaultToNearest = 2;
                // Copies the MINMAXINFO the system passed in lParam. SetMinMaxSize edits this
                // copy, and StructureToPtr writes it back at the end.
                MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
                Screen screen = GetScreen();
                List<MonitorInfo> monitorInfoList = GetAllMonitors();
                // Getting poniter to monitor
                int selectedIndex = -1;
                // Finds the enumerated monitor whose bounds equal the chosen screen's bounds
                // exactly, the same test as MonitorInfo.SameAs. selectedIndex stays -1 when none
                // matches.
                for (int i = 0; i < monitorInfoList.Count; i++)
                {
                    if (monitorInfoList[i].monitor.left == screen.Bounds.Left && monitorInfoList[i].monitor.right == screen.Bounds.Right &&
                        monitorInfoList[i].monitor.top == screen.Bounds.Top && monitorInfoList[i].monitor.bottom == screen.Bounds.Bottom)
                    {
                        selectedIndex = i;
                        break;
                    }
                }

                int workAreaLeft = 0;
                int workAreaTop = 0;
                int workAreaWidth = 0;
                int workAreaHeight = 0;
                int maxWidth = 0;
                int maxHeight = 0;

                // The maximized position is the work area's offset from the origin of the monitor
                // returned by MonitorFromWindow. Example: monitor (1920,0)-(3840,1080) with a
                // 40-pixel taskbar at the top gives work (1920,40)-(3840,1080), so workAreaLeft 0,
                // workAreaTop 40, width 1920 and height 1040.
                if (-1 != selectedIndex)
                {
                    MonitorInfoRect workRect = monitorInfoList[selectedIndex].work;

                    // Getting poniter to monitor
                    IntPtr hmonitor = MonitorFromWindow(hwnd, DefaultToNearest);
                    if (hmonitor != IntPtr.Zero)
                    {
                        MonitorInfo monitorinfo = new MonitorInfo();
                        monitorinfo.size = (uint)Marshal.SizeOf(monitorinfo);
                        bool result = GetMonitorInfo(hmonitor, ref monitorinfo);
                        // If GetMonitorInfo fails, left and top stay 0 while the sizes are still
                        // taken from the matched work area.
                        if (result)
                        {
                            workAreaLeft = workRect.left - monitorinfo.monitor.left;
                            workAreaTop = workRect.top - monitorinfo.monitor.top;
                        }
                    }
                    else
                    {
                        // Without a monitor handle, the work area's absolute coordinates are used
                        // as the position.
                        workAreaLeft = workRect.left;
                        workAreaTop = workRect.top;
                    }
                    workAreaWidth = Math.Abs(workRect.right - workRect.left);
                    workAreaHeight = Math.Abs(workRect.bottom - workRect.top);
                    maxWidth = Math.Abs(workRect.right - workRect.left);
                    maxHeight = Math.Abs(workRect.bottom - workRect.top);
                }
                else
                {
                    // Getting poniter to monitor
                    IntPtr hmonitor = MonitorFromWindow(hwnd, DefaultToNearest);
                    // Used when no enumerated monitor matched the screen. The nearest monitor's
                    // work area then supplies position and size. Without a handle, all six values
                    // stay 0 and reach SetMinMaxSize as zeros.
                    if (hmonitor != IntPtr.Zero)
                    {
                        MONITORINFO monitorinfo = new MONITORINFO();
                        GetMonitorInfo(hmonitor, monitorinfo);
                        WindowCoordinates workRect = monitorinfo.rcWork;
                        WindowCoordinates monitorRect = monitorinfo.rcMonitor;

                        workAreaLeft = Math.Abs(workRect.Left - monitorRect.Left);
                        workAreaTop = Math.Abs(workRect.Top - monitorRect.Top);
                        workAreaWidth = Math.Abs(workRect.Right - workRect.Left);
                        workAreaHeight = Math.Abs(workRect.Bottom - workRect.Top);
                        maxWidth = workRect.Width;
                        maxHeight = workRect.Height;
                    }
                }

                // workAreaLeft and workAreaTop become the maximized position. In the matched path,
                // maxWidth and maxHeight equal the work area size.
                SetMinMaxSize(ref mmi, hwnd, workAreaLeft, workAreaTop, maxWidth, maxHeight, workAreaWidth, workAreaHeight);

                // The system sees the new limits only through this copy back into the memory
                // lParam points to.
                Marshal.StructureToPtr(mmi, lParam, true);
            }

            /// <summary>
            /// Set Min Max Info
            /// </summary>
            private void SetMinMaxSize(ref MINMAXINFO mmi, IntPtr hwnd, int maxLeft, int maxTop, int maxWidth, int maxHeight, int workAreaWidth, int workAreaHeight)
            {
                // ptMaxPosition and ptMaxSize place and size the maximized window. ptMinTrackSize
                // and ptMaxTrackSize bound resizing by dragging.
                mmi.ptMaxPosition.X = maxLeft;
                mmi.ptMaxPosition.Y = maxTop;
                mmi.ptMaxSize.X = maxWidth;
                mmi.ptMaxSize.Y = maxHeight;
                // The minimums are scaled by DPI and capped to the work area; in portrait, the
                // height minimum applies to the width and the width minimum to the height.
                // Example: DPI 1.5 with 1024×768 gives 1536×1152, so on a 1920×1040 work area the
                // minimum track size becomes 1536×1040.
                double minWidth = (setMinWidthFromRegistry * dpiX);
                double minHeight = (setMinHeightFromRegistry * dpiY);

                if (workAreaHeight < workAreaWidth)
                {
                    mmi.ptMinTrackSize.X = (int)((minWidth < workAreaWidth) ? minWidth : workAreaWidth);
                    mmi.ptMinTrackSize.Y = (int)((minHeight < workAreaHeight) ? minHeight : workAreaHeight);
                }
                else
                {
                    mmi.ptMinTrackSize.X = (int)((minHeight < workAreaWidth) ? minHeight : workAreaWidth);
                    mmi.ptMinTrackSize.Y = (int)((minWidth < workAreaHeight) ? minWidth : workAreaHeight);
                }

                //Check if screen minSize is greater than GFX size, if yes, make window maximize ie, full screen
                //calculate seperately for both Landscape and Portrait orinetaion
                if (workAreaHeight < workAreaWidth)
                {
                    // This compares the window's current logical size with the unscaled minimums.
                    // When the window is smaller, the maximized size is set to the full work area.
                    if (ActualWidth < setMinWidthFromRegistry || ActualHeight < setMinHeightFromRegistry)
                    {
                        mmi.ptMaxSize.Y = workAreaHeight;
                        mmi.ptMaxSize.X = workAreaWidth;
                    }
                }
                else
                {
                    if (ActualWidth < setMinHeightFromRegistry || ActualHeight < setMinWidthFromRegistry)
                    {
                        mmi.ptMaxSize.Y = workAreaHeight;
                        mmi.ptMaxSize.X = workAreaWidth;
                    }
                }

                // The maximum track size equals the maximized size, so dragging cannot make the
                // window larger than the work area.
                mmi.ptMaxTrackSize.X = mmi.ptMaxSize.X;
                mmi.ptMaxTrackSize.Y = mmi.ptMaxSize.Y;

                //This variable is used to test for Landscape
                IsLandscape = mmi.ptMaxSize.Y < mmi.ptMaxSize.X;
                // IsLandscape follows the maximized size. Each WM_GETMINMAXINFO can therefore move
                // the port selection panel between the landscape and portrait grids.
                if (IsLandscape)
                {
                    LandscapeUI();
                }
                else
                {
                    PortraitUI();
                }
            }
            #endregion
            #region WindowPropetries
            /// <summary>
            /// Function to restore Window Placement(Position and size of the window) whenever the window is launched
            /// </summary>
            /// <param name="e"></param>
            protected override void OnSourceInitialized(EventArgs e)
            {
                base.OnSourceInitialized(e);
                
                try
                {
                    // The window handle exists only once the source is initialized, so the hook
                    // and the placement restore are done here rather than in the constructor.
                    IntPtr intHandle = new WindowInteropHelper(this).Handle;
                    HwndSource source = HwndSource.FromHwnd(intHandle);
                    if (source != null)
                    {
                        source.AddHook(new HwndSourceHook(WindowProc));
                    }

                    // Reads the saved placement and converts it for the current orientation. Any
                    // exception raised up to SetWindowPlacement falls through to the centering
                    // code in the catch.
                    GfxWindowProperties gwp = Properties.Settings.Default.WindowPlacement;
                    WindowProperties wp = GetWPFrom(gwp);

                    wp.length = Marshal.SizeOf(typeof(WindowProperties));
                    // flags is cleared. A stored minimized state becomes the normal state, so the
                    // window opens visible; other states are kept.
                    wp.flags = 0;
                    wp.showCmd = (wp.showCmd == SwShowminimized) ? SwShownormal : wp.showCmd;

                    SetWindowPlacement(intHandle, ref wp);
                }
                catch (Exception)
                {
                    // Centers a window of minimum width in the primary work area, swapping the two
                    // minimums in portrait, and clamps negative positions to 0. Example: a
                    // 1366×728 work area with 1024×768 minimums gives Left 171 and Top −20, which
                    // becomes 0. Only Width is assigned here.
                    double minWidth;
                    double minHeight;

                    minWidth = setMinWidthFromRegistry;
                    minHeight = setMinHeightFromRegistry;
                    double screenWidth;
                    double screenHeight;

                    screenWidth = SystemParameters.WorkArea.Width;
                    screenHeight = SystemParameters.WorkArea.Height;
                    if (SystemParameters.WorkArea.Width > SystemParameters.WorkArea.Height)
                    {
                        Left = (screenWidth - minWidth) / 2;
                        Top = (screenHeight - minHeight) / 2;
                        Width = minWidth;
                    }
                    else
                    {
                        Left = (screenWidth - minHeight) / 2;
                        Top = (screenHeight - minWidth) / 2;
                        Width = minHeight;
                    }

                    if (Top < 0)
                    {
                        Top = 0;
                    }

                    if (Left < 0)
                    {
                        Left = 0;
                    }
                }
            }

            /// <summary>
            /// Orientation comes from the working area of the screen GetScreen picks, with a square
            /// area counted as landscape. The restored normal position is the slot saved for that
            /// orientation. The other slot goes into gfxWindowProperties so that GetGWPFrom writes
            /// it back unchanged on close.
            /// </summary>
            private WindowProperties GetWPFrom(GfxWindowProperties gwp)
            {
                System.Drawing.Rectangle rect = GetScreen().WorkingArea;
                IsLandscape = rect.Height <= rect.Width;

                WindowProperties wp = new WindowProperties()
                {
                    flags = gwp.flags,
                    length = gwp.length,
                    maxPosition = gwp.maxPosition,
                    minPosition = gwp.minPosition,
                    normalPosition = (IsLandscape) ? gwp.landscapePosition : gwp.portraitPosition,
                    showCmd = gwp.showCmd,

                };
                // Exchange current page stored data for reference.
                if (IsLandscape)
                {
                    gfxWindowProperties.portraitPosition = gwp.portraitPosition;
                }
                else
                {
                    gfxWindowProperties.landscapePosition = gwp.landscapePosition;
                }
                return wp;
            }
            /// <summary>
            /// Function to retrieve Window Placement(Position and size of the window) whenever the window is closed
            /// </summary>
            /// <param name="e"></param>
            protected override void OnClosing(CancelEventArgs e)
            {
                // Base handlers run first, so a Closing handler that sets Cancel prevents the save
                // below.
                base.OnClosing(e);
                // If the window was not closed due to shutdown
                if (!e.Cancel)
                {
                    WindowProperties wp;

                    IntPtr hwnd = new WindowInteropHelper(this).Handle;
                    // The saved normal position is the restored-window rectangle, which the
                    // placement reports even while the window is maximized.
                    GetWindowPlacement(hwnd, out wp);

                    Properties.Settings.Default.WindowPlacement = GetGWPFrom(wp);
                    // Persists the placement that OnSourceInitialized reads at the next start.
                    Properties.Settings.Default.Save();
                }
            }

            private GfxWindowProperties GetGWPFrom(WindowProperties wp)
            {
                // Writes into the shared field rather than a fresh value, so the orientation slot
                // not touched here keeps what GetWPFrom stored at startup.
                gfxWindowProperties.flags = wp.flags;
                gfxWindowProperties.length = wp.length;
                gfxWindowProperties.maxPosition = wp.maxPosition;
                gfxWindowProperties.minPosition = wp.minPosition;
                gfxWindowProperties.showCmd = wp.showCmd;
                if (IsLandscape)
                    gfxWindowProperties.landscapePosition = wp.normalPosition;
                else
                    gfxWindowProperties.portraitPosition = wp.normalPosition;
                return gfxWindowProperties;
            }
            #endregion
            #endregion

            /// <summary>
            /// Initializes a new instance of the MainWindow class and sets up the app bar buttons.
            /// </summary>
            public MainWindow()
            {
                this.InitializeComponent();
                // Selects the min/max/close button style before any window content uses it.
                UC_MinMaxClose.appliedStyle = UC_MinMaxClose.MinMaxButtonStyle.DPTopology_MinMaxCloseStyle;

                //Check for RTL Language
                if (Thread.CurrentThread.CurrentUICulture.Name == "ar-SA" || Thread.CurrentThread.CurrentUICulture.Name == "he-IL")
                {
                    // Only the culture names ar-SA and he-IL switch the window and the content
                    // grid to right-to-left; any other culture keeps left-to-right.
                    this.FlowDirection = FlowDirection.RightToLeft;
                    this.contentGrid.FlowDirection = FlowDirection.RightToLeft;
                }

                // Zoom bounds in percent, read by ZoomView's scale calculation.
                ZoomMinimum = 50;
                ZoomMaximum = 200;
                ZoomValue = 100;
                // Sets the header title; the menu is replaced in DPTopologyWindowLoaded.
                this.headergrid.PageTitle = gfxFunc.appName;
                this.headergrid.AddMenu(null, null, null);

                //Initialize the singleton instance of the lowlevel library wrapper
                m_gfxFunc = new gfxFunc();
                //No graphics chipset detected, so exit
                if (m_gfxFunc.GetChipsetID() == 0)
                {
                    // A chipset ID of 0 requests application shutdown.
                    Application.Current.Shutdown();
                }
                // Keeps the window from staying above other windows.
                this.Topmost = false;

                //Getting min width and min height from registry
                double _minHeight;
                double _minWidth;
                try
                {
                    // Registry.GetValue returns the default 0 when the value is missing and null
                    // when the key is missing. Casting null or a non-integer value to int throws,
                    // and the empty catch then keeps 1024×768. Example: MinWidth 1280 and
                    // MinHeight 720 are used as read, while MinWidth 640 resets both to 800×600.
                    _minHeight = (int)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Intel\\Display\\igfxcui\\appSize", "MinHeight", 0);
                    _minWidth = (int)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Intel\\Display\\igfxcui\\appSize", "MinWidth", 0);
                    if (_minHeight.Equals(0) || _minWidth.Equals(0) || _minHeight < 600 || _minWidth < 800)
                    {
                        _minHeight = 600;
                        _minWidth = 800;
                    }
                    setMinWidthFromRegistry = _minWidth;
                    setMinHeightFromRegistry = _minHeight;
                }
                catch (Exception)
                {
                }
                
                // Subscribes before Init assigns GfxUIDPTopologyInstance, so any StatesChanged
                // raised during Init is already forwarded to the service layer.
                CreateDelegates();
                // Image order must stay rest, hover, pressed, disabled for each button.
                _zoomInButtonImages = new ObservableCollection<ImageSource>
            {
                GetImageSource("zoom_plus_rest.png"),
                GetImageSource("zoom_plus_hover.png"),
                GetImageSource("zoom_plus_pressed.png"),
                GetImageSource("zoom_plus_disable.png"),
            };

                _zoomOutButtonImages = new ObservableCollection<ImageSource>
            {
                GetImageSource("zoom_minus_rest.png"),
                GetImageSource("zoom_minus_hover.png"),
                GetImageSource("zoom_minus_pressed.png"),
                GetImageSource("zoom_minus_disable.png"),
            };

                _GetDisplayNameButtonImages = new ObservableCollection<ImageSource>
            {
                GetImageSource("launch_rest.png"),
                GetImageSource("launch_hover.png"),
                GetImageSource("launch_pressed.png"),
                GetImageSource("launch_disable.png"),
            };

                // Apply uses the standard look without custom images. DPTopologyWindowLoaded
                // disables it until a valid selection exists.
                applyButton = new AppBarButton(Utils.LoadResource("AppBarApply"), AppBarButton.AppBarButtonType.Standard);
                appBar.AddButton(applyButton);

                //Add ZoomIn button
                zoomInButton = new AppBarButton(Utils.LoadResource("ZoomIn"), _zoomInButtonImages);
                // Automation ids give UI automation a fixed name for each button that does not
                // depend on the localized label.
                AutomationProperties.SetAutomationId(zoomInButton, "AppBarButton_ZoomIn");
                appBar.AddButton(zoomInButton);

                //Add ZoomOut button
                zoomOutButton = new AppBarButton(Utils.LoadResource("ZoomOut"), _zoomOutButtonImages);
                AutomationProperties.SetAutomationId(zoomOutButton, "AppBarButton_ZoomOut");
                appBar.AddButton(zoomOutButton);


                //Add GetDisplayNames button
                getDisplayNamesButton = new AppBarButton(Utils.LoadResource("WizardDPTopologyDisplayNames"), _GetDisplayNameButtonImages);
                AutomationProperties.SetAutomationId(getDisplayNamesButton, "AppBarButton_GetDisplayNames");
                appBar.AddButton(getDisplayNamesButton);


                // The loop warning popup and its label are hidden when the resource string is
                // empty.
                lblLoopPopup.Content = Utils.LoadResource("LoopConnectionsMessage");

                if (lblLoopPopup.Content.Equals(""))
                {
                    lblLoopPopup.Visibility = Visibility.Collapsed;
                    loopPopup.Visibility = Visibility.Collapsed;
                }

                // Init needs m_gfxFunc and the port buttons created by InitializeComponent, so it
                // runs last.
                Init();
            }

            // Initialize the Display Topology data. Changes made to use the topologyList, instead of a single instance.
            private void Init()
            {
                // Resets the builder state, then assigns the instance. The checks below read
                // totalPorts and selectedPort after that assignment; a port count of 0 shuts the
                // application down and leaves the rest undone.
                m_gfxFunc.m_builder.activeDisplays = new List<CDisplayNode>();
                m_gfxFunc.m_builder.topologyList.totalPorts = 0;
                m_gfxFunc.m_builder.topologyList.selectedPort = 0;
                m_gfxFunc.m_builder.topologyList.IsServiceReq = 1;
                m_gfxFunc.m_builder.topologyList.GfxUIDPTopologyInstance = m_gfxFunc.m_builder.topologyList;
                
                if (m_gfxFunc.m_builder.topologyList.totalPorts == 0)
                {
                    Application.Current.Shutdown();
                    return;
                }

                // Checked is raised only when a port button changes to checked. If it is already
                // checked, port_Checked does not run again.
                if (m_gfxFunc.m_builder.topologyList.selectedPort == 0)
                {
                    //Default Checked is port1; the user's port stays while the adapter still has it
                    RadioButton[] ports = { port1, port2, port3, port4 };
                    // Example: selectedPortIndex 2 with totalPorts 2 checks port1, because port3
                    // is no longer offered; with totalPorts 4 it checks port3.
                    ports[(selectedPortIndex < m_gfxFunc.m_builder.topologyList.totalPorts) ? selectedPortIndex : 0].IsChecked = true;
                }
            }

            #region AppBar Button handler
            #region Handle click from AppButtons

            /// <summary>
            /// Handling the Click event in appBar
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void appBar_AppButtonClick(object sender, RoutedEventArgs e)
            {
                // Each branch compares the clicked button's Tag with a localized resource string.
                // The checks are separate ifs, not else-ifs, so every matching branch runs.
                AppBarButton clickedAppBarButton = e.OriginalSource as AppBarButton;
                if (clickedAppBarButton != null)
                {
                    if (clickedAppBarButton.Tag.Equals(Utils.LoadResource("AppBarApply")))
                    {
                        ApplyChanges();
                    }
                    if (clickedAppBarButton.Tag.Equals(Utils.LoadResource("ZoomIn")))
                    {
                        // Zoom in grows the group box by 30 units in each direction from its
                        // current rendered size. No upper limit is checked here.
                        treeViewGroupBox.Height = treeViewGroupBox.ActualHeight + 30;
                        treeViewGroupBox.Width = treeViewGroupBox.ActualWidth + 30;
                        UpdateZoomButtonsStatus();
                    }
                    // Zoom out runs while the rendered size is not below the initial size.
                    // Example: from an initial 400, clicks go 400 → 430 → 400 → 370, after which
                    // UpdateZoomButtonsStatus disables the button.
                    if (clickedAppBarButton.Tag.Equals(Utils.LoadResource("ZoomOut")) && Math.Round(treeViewGroupBox.ActualHeight - treeGrpBoxHeight) >= 0 && Math.Round(treeViewGroupBox.ActualWidth - treeGrpBoxWidth) >= 0)
                    {
                        treeViewGroupBox.Height = treeViewGroupBox.ActualHeight - 30;
                        treeViewGroupBox.Width = treeViewGroupBox.ActualWidth - 30;
                        UpdateZoomButtonsStatus();
                    }
                    if (clickedAppBarButton.Tag.Equals(Utils.LoadResource("WizardDPTopologyDisplayNames")))
                    {
                        // The progress bar is shown for the whole synchronous GetDisplayNames call
                        // and collapsed after it returns.
                        progressBar.Visibility = Visibility.Visible;
                        GetDisplayNames();
                        progressBar.Visibility = Visibility.Collapsed;
                    }
                }
            }

            private static ImageSource GetImageSource(string path)
            {
                // Pack URI into this assembly's Images folder. BeginInit and EndInit bracket the
                // UriSource assignment so the image loads from that URI.
                string fullPath = "pack://application:,,,/DPTopologyApp;component/Images/" + path;

                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.UriSource = new Uri(fullPath);
                bi.EndInit();

                return bi;
            }

            //Handle disable of zoom button based on the zoomedUI height and width
            private void UpdateZoomButtonsStatus()
            {
                // Compares the assigned Height and Width, not the rendered sizes, with the initial
                // sizes. The button stays enabled at exactly the initial size.
                if (Math.Round(treeViewGroupBox.Height - treeGrpBoxHeight) >= 0 && Math.Round(treeViewGroupBox.Width - treeGrpBoxWidth) >= 0)
                    zoomOutButton.IsEnabled = true;
                else
                    zoomOutButton.IsEnabled = false;
            }

            #endregion
            #endregion
            //All DP Topology outgoing messages will be forwarded to the service layer
            private void CreateDelegates()
            {
                // Every StatesChanged raised by the topology list reaches StatesChanged below.
                m_gfxFunc.m_builder.topologyList.StatesChanged += new DPTopologies.StateChangedDelegate(this.StatesChanged);
            }

            public void StatesChanged(object aService)
            {
                // Passes the event's object unchanged to m_gfxFunc.callServiceLayer, which takes
                // it by reference.
                m_gfxFunc.callServiceLayer(ref aService);
            }

            //Launching the DP Topology Window when the application is being launched
            private void DPTopologyWindowLoaded(object sender, RoutedEventArgs e)
            {
                // OpenEvent returns zero when no event of that name exists. The event is set and
                // its handle closed only after all setup below has run.
                IntPtr hEvent = OpenEvent(0x00100003, false, "UI Launched");
                headergrid.AddMenu(new ObservableCollection<string>(), Utils.LoadResource("DPTopologyViewer"), null);
                // InitTreeViewer reads ActualHeight and ActualWidth, which are 0 before layout, so
                // it runs in Loaded and before UpdateDPTopology fills the tree.
                InitTreeViewer();
                UpdateDPTopology();
                progressBar.Visibility = Visibility.Collapsed;
                // A second hook on the same window: WindowProc handles sizing, and WndProc handles
                // display changes and message 32893.
                HwndSource source = PresentationSource.FromVisual((Visual)sender) as HwndSource;
                source.AddHook(new HwndSourceHook(WndProc));
                // The tick handlers are attached once here, so later Start calls do not add more
                // handlers.
                DPTopologyRefreshTimer.Interval = TimeSpan.FromMilliseconds(300);
                DPTopologyRefreshTimer.Tick += new EventHandler(DPTopologyRefreshTimer_Tick);

                RefreshTimer.Interval = TimeSpan.FromMilliseconds(300);
                RefreshTimer.Tick += new EventHandler(OnElapsed_RefreshTimer);
                // Apply starts disabled. port_Checked and DisplayClicked enable it when the active
                // display count is right.
                this.applyButton.IsEnabled = false;

                if (hEvent != IntPtr.Zero)
                {
                    SetEvent(hEvent);
                    CloseHandle(hEvent);
                }
            }

            // Update the DPTopology based on the available ports. Changes made to use the topologyList, instead of a single instance.
            private void UpdateDPTopology()
            {
                // A port count of 0 shuts the application down, as in Init.
                if (m_gfxFunc.m_builder.topologyList.totalPorts == 0)
                {
                    Application.Current.Shutdown();
                    return;
                }
                if (1 == m_gfxFunc.m_builder.topologyList.totalPorts)
                {
                    // With a single port, that port is selected and its button checked. This
                    // raises port_Checked only if port1 was not already checked.
                    m_gfxFunc.m_builder.topologyList.selectedPort = 1;
                    //Default Checked
                    this.port1.IsChecked = true;
                }

                tbDPPortSelectionSubTitle.Text = Utils.LoadResource("WizardDPPortSelectionSubTitle");
                if (tbDPPortSelectionSubTitle.Text.Equals(""))
                {
                    tbDPPortSelectionSubTitle.Visibility = Visibility.Collapsed;
                }

                // All four buttons are hidden, then shown up to totalPorts. A button whose label
                // resource is empty stays hidden, and counts above 4 still show only four buttons.
                port1.Visibility = Visibility.Collapsed;
                port2.Visibility = Visibility.Collapsed;
                port3.Visibility = Visibility.Collapsed;
                port4.Visibility = Visibility.Collapsed;

                if (m_gfxFunc.m_builder.topologyList.totalPorts >= 1)
                {
                    port1.Visibility = Visibility.Visible;
                    port1.Content = Utils.LoadResource("WizardDPPortSelectionPort1");
                    if (port1.Content.Equals(""))
                    {
                        port1.Visibility = Visibility.Collapsed;
                    }
                }
                if (m_gfxFunc.m_builder.topologyList.totalPorts >= 2)
                {
                    port2.Visibility = Visibility.Visible;
                    port2.Content = Utils.LoadResource("WizardDPPortSelectionPort2");
                    if (port2.Content.Equals(""))
                    {
                        port2.Visibility = Visibility.Collapsed;
                    }
                }
                if (m_gfxFunc.m_builder.topologyList.totalPorts >= 3)
                {
                    port3.Visibility = Visibility.Visible;
                    port3.Content = Utils.LoadResource("WizardDPPortSelectionPort3");
                    if (port3.Content.Equals(""))
                    {
                        port3.Visibility = Visibility.Collapsed;
                    }
                }
                if (m_gfxFunc.m_builder.topologyList.totalPorts >= 4)
                {
                    port4.Visibility = Visibility.Visible;
                    port4.Content = Utils.LoadResource("WizardDPPortSelectionPort4");
                    if (port4.Content.Equals(""))
                    {
                        port4.Visibility = Visibility.Collapsed;
                    }
                }
                // Cleared before GetDPTopology rebuilds the tree from the topology data.
                m_gfxFunc.m_builder.activeDisplays.Clear();

                tbDPTopologySelectionSubTitle.Text = Utils.LoadResource("WizardDPTopologySelectionSubTitle");
                if (tbDPTopologySelectionSubTitle.Text.Equals(""))
                {
                    tbDPTopologySelectionSubTitle.Visibility = Visibility.Collapsed;
                }

                GetDPTopology();
                // Copies the one-based selectedPort back into the zero-based index. A value of 0
                // leaves the current index unchanged.
                if (m_gfxFunc.m_builder.topologyList.selectedPort != 0)
                {
                    selectedPortIndex = m_gfxFunc.m_builder.topologyList.selectedPort - 1;
                }
                // ItemsSource is assigned only once; later refreshes change Nodes in place.
                if (sampleTreeView.ItemsSource == null)
                    sampleTreeView.ItemsSource = Nodes;
            }

            /// <summary>
            /// Handle the Monitor Change Event when the application is running. Uses to call the respective API to update dpTopology
            /// </summary>
            /// <param name="hwnd">window handler</param>
            /// <param name="msg">event message</param>
            private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
            {
                // Returns zero without setting handled, so other hooks and default processing
                // still see every message.
                switch (msg)
                {
                    case WM_DISPLAYCHANGE:
                        //Avoid processing display change multiple times
                        if (!IsDCInProcess)
                        {
                            IsDCInProcess = true;
                            ProcessDisplayChange();
                        }
                        break;
                    // Message 32893 only starts the refresh timer; the refresh itself happens on
                    // the tick.
                    case 32893:
                        DPTopologyRefreshTimer.Start();
                        break;
                    default:
                        break;
                }
                return IntPtr.Zero;
            }

            public void ProcessDisplayChange()
            {
                //Activate timer to update DP topology
                try
                {
                    // If Start throws, IsDCInProcess is reset so the next display change can
                    // schedule a refresh again.
                    RefreshTimer.Start();
                }
                catch (Exception)
                {
                    IsDCInProcess = false;
                } 
            }

            //Updating the DP topology after a display change.
            public void OnElapsed_RefreshTimer(object sender, EventArgs eArgs)
            {
                // Stopping first makes the timer fire once per start. The scroll viewer is resized
                // to its row and column because a display change can change the window's layout.
                // The flag is cleared last, so display-change messages that arrive during the
                // refresh are ignored.
                RefreshTimer.Stop();
                UpdateDPTopologyStatus();
                scrollViewer.Height = scrollRow.ActualHeight;
                scrollViewer.Width = scrollColumn.ActualWidth;
                IsDCInProcess = false;
            }

            //It will be called from DPTopologyWindowLoaded method and will handle the included methods that will triggered on windows load event
            private void InitTreeViewer()
            {
                // Chained assignment: the group box and scroll viewer take the current row and
                // column size, and that size is kept as the zoom-out limit.
                treeGrpBoxHeight = treeViewGroupBox.Height = scrollViewer.Height = scrollRow.ActualHeight;
                treeGrpBoxWidth = treeViewGroupBox.Width = scrollViewer.Width = scrollColumn.ActualWidth;
            }

            private void DPTopologyRefreshTimer_Tick(object sender, EventArgs e)
            {
                try
                {
                    // Stops before refreshing so the tick runs once per start. Any exception from
                    // the refresh is caught here and not raised further.
                    DPTopologyRefreshTimer.Stop();
                    this.UpdateDPTopologyStatus();
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// updating the topology based on the change if any - change may be due to connection or disconnection to the monitor from the graphs hardware
            /// </summary>
            public void UpdateDPTopologyStatus()
            {
                // Init resets selectedPort to 0 and checks the selected port's button, or port1 if
                // that port is gone, before the topology is rebuilt.
                this.Init();
                // UpdateDPTopology then shows the ports, rebuilds the tree and copies selectedPort
                // back into selectedPortIndex.
                this.UpdateDPTopology();
            }

            /// <summary>
            /// To handle check/uncheck the given radio button
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void port_Checked(object sender, RoutedEventArgs e)
            {
                // Active displays are cleared first. The first button found checked, in order
                // port1 to port4, decides the one-based and zero-based port values.
                m_gfxFunc.m_builder.activeDisplays.Clear();
                if (port1.IsChecked == true)
                {
                    m_gfxFunc.m_builder.topologyList.selectedPort = 1;
                    selectedPortIndex = 0;
                }
                else if (port2.IsChecked == true)
                {
                    m_gfxFunc.m_builder.topologyList.selectedPort = 2;
                    selectedPortIndex = 1;
                }
                else if (port3.IsChecked == true)
                {
                    m_gfxFunc.m_builder.topologyList.selectedPort = 3;
                    selectedPortIndex = 2;
                }
                else if (port4.IsChecked == true)
                {
                    m_gfxFunc.m_builder.topologyList.selectedPort = 4;
                    selectedPortIndex = 3;
                }

                // GetDPTopology reads selectedPortIndex, so the index must be set before this
                // call.
                GetDPTopology();
                // Apply is enabled only with exactly three active displays.
                this.applyButton.IsEnabled = (MAXACTIVEDISPLAYS == m_gfxFunc.m_builder.activeDisplays.Count);
            }

            /// <summary>
            /// Invoked when a user clicks [GetDisplayNames] button.
            /// Gets the display names from the displays connected to graphics card
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void displayNames_Click(object sender, RoutedEventArgs e)
            {
                GetDisplayNames();
            }

            /// <summary>
            /// Gets the display names from the displays connected to graphics card
            /// </summary>
            private void GetDisplayNames()
            {
                try
                {
                    // Progress runs from 0 to the selected port's leaf count, one step per display
                    // node UpdateLeafNodes reaches from the tree's first top-level item. An empty
                    // tree throws at Items[0], and the catch leaves the button state unchanged.
                    this.progressBar.Minimum = 0;
                    this.progressBar.Maximum = m_gfxFunc.m_builder.topologyList.topologyList[selectedPortIndex].leaves.Count;
                    this.progressBar.Value = 0;
                    UpdateLeafNodes((CNode)sampleTreeView.Items[0]);
                    // The names button is disabled only after every reachable leaf has been filled
                    // without an exception.
                    this.getDisplayNamesButton.IsEnabled = false;
                }
                catch (Exception)
                {
                }
            }

            //Handling the DP topology leaf state toggling, will not allow the user to toggle the bridge states
            private void displayState_Click(object sender, RoutedEventArgs e)
            {
                // Click handler for a display's toggle; the count check is shared with
                // StackPanel_MouseDown.
                DisplayClicked(sender);
            }

            /// <summary>
            /// Reads activeDisplays.Count as it stands when the click arrives. Example: a count of
            /// 4 shows the warning and unchecks the clicked toggle, a count of 3 enables Apply, and
            /// any lower count disables it.
            /// </summary>
            private void DisplayClicked(object sender)
            {
                //Show Warning for more than Max(3) displays connected
                if (MAXACTIVEDISPLAYS < m_gfxFunc.m_builder.activeDisplays.Count)
                {
                    // The localized warning is shown in a modal dialog centered on the screen with
                    // a single OK button.
                    string warningMessage = Utils.LoadResource("WizardDPTopologyPortSelectionWarning");
                    GfxMessageBoxControl.ShowDialogMe(this, WindowStartupLocation.CenterScreen, warningMessage, gfxFunc.appName, GfxMessageBoxImage.Warning, GfxMessageBoxButton.Okay, new List<string> { Utils.LoadResource("OK") }, false, 0, string.Empty);

                    ((ToggleButton)sender).IsChecked = false;
                }
                else if (MAXACTIVEDISPLAYS == m_gfxFunc.m_builder.activeDisplays.Count)
                {
                    this.applyButton.IsEnabled = true;
                }
                else
                {
                    this.applyButton.IsEnabled = false;
                }
            }

            #region Zoomhandlers
            /// <summary>
            /// Handles the mouse move event for GroupBox - eanbles zoom
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void GroupBox_MouseMove(object sender, MouseEventArgs e)
            {
                // Enlarges the group box by 1% while the mouse is over it, as a hover effect.
                ScaleTransform scaleTransform = new ScaleTransform(1.01, 1.01);
                (sender as GroupBox).RenderTransform = scaleTransform;
            }

            /// <summary>
            /// Handles the mouse leave event for GroupBox - disables zoom
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void GroupBox_MouseLeave(object sender, MouseEventArgs e)
            {
                // Restores scale 1 when the mouse leaves, undoing the hover enlargement.
                ScaleTransform scaleTransform = new ScaleTransform(1, 1);
                (sender as GroupBox).RenderTransform = scaleTransform;
            }

            //Handling the Loop connection warning
            private void WarningButton_Click(object sender, RoutedEventArgs e)
            {
                // Each click opens the popup and creates a new 3-second timer. The first timer to
                // tick closes the popup, and every timer stops itself on its tick.
                loopPopup.IsOpen = true;
                DispatcherTimer dispatcherTimer = new DispatcherTimer();
                dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                dispatcherTimer.Interval = new TimeSpan(0, 0, 3);
                dispatcherTimer.Start();
            }

            private void dispatcherTimer_Tick(object sender, EventArgs e)
            {
                ((DispatcherTimer)sender).Stop();
                // Closes the popup even if a later click opened it again.
                loopPopup.IsOpen = false;
            }

            /// <summary>
            /// Converts a percent into a uniform scale of the tree view, for example 200 into 2.0.
            /// </summary>
            private void ZoomView(double value)
            {
                //Update MainWindow Scale Values
                ScaleTransform scaleTransform = new ScaleTransform(value / 100.0, value / 100.0);
                sampleTreeView.RenderTransform = scaleTransform;
            }
            #endregion
            //Getting the DP Topology data from instanec and populating the Nodes Collectin to display in the UI
            private void GetDPTopology()
            {
                // Nodes is reused when present, so the tree view's binding to it stays in place.
                if (Nodes == null)
                {
                    Nodes = new ObservableCollection<CNode>();
                }
                else
                {
                    Nodes.Clear();
                }

                // Topology for the selected port. An index outside topologyList throws here.
                DPTopology topology = m_gfxFunc.m_builder.topologyList.topologyList[selectedPortIndex];

                // Branches are inserted before leaves so that each leaf finds its parent bridge
                // already in the tree.
                for (int i = 0; i < topology.branches.Count; i++)
                {
                    CBridgeNode node = new CBridgeNode()
                    {
                        isBridge = true,
                        index = i,
                        bridgeNumber = (int)topology.branches[i].parentIndex,
                        RADLinkCount = topology.branches[i].rad.ucTotalLinkCount,
                        isLooped = (topology.branches[i].bLooped) ? Visibility.Visible : Visibility.Collapsed,
                    };

                    // RADAddress is copied into a new array, so changing the node's array does not
                    // change the topology's array.
                    node.RADAddress = new byte[topology.branches[i].rad.ucAddress.Length];
                    topology.branches[i].rad.ucAddress.CopyTo(node.RADAddress, 0);

                    //Insert bridge to tree view
                    AddNode(Nodes, node, topology.branches[i].parentIndex);
                }

                for (int i = 0; i < topology.leaves.Count; i++)
                {
                    CDisplayNode node = new CDisplayNode()
                    {
                        index = i,
                        bridgeNumber = (int)topology.leaves[i].parentIndex,
                        bDisplayActive = topology.leaves[i].bActiveDisplay,
                        RADLinkCount = topology.leaves[i].rad.ucTotalLinkCount,
                        bInternalBridge = topology.leaves[i].bHasInternalBridge,
                        isBridge = false,
                        IsOSAware = topology.leaves[i].bOSAwareDisplay,
                        name = topology.leaves[i].strName
                    };
                    // Every display node gets the same flat panel image.
                    node.DisplayImageType = GetImageSource("Digital Flat Panel.png");
                    node.RADAddress = new byte[topology.leaves[i].rad.ucAddress.Length];
                    topology.leaves[i].rad.ucAddress.CopyTo(node.RADAddress, 0);
                    // parentIndex may be replaced below when the leaf absorbs an internal bridge.
                    uint parentIndex = topology.leaves[i].parentIndex;

                    // A display with an internal bridge takes that bridge's place. The bridge
                    // whose index equals the leaf's parent index is removed, and the leaf takes
                    // over its children, its parent number and its loop indicator before being
                    // inserted under that parent.
                    if (node.bInternalBridge)
                    {
                        //Remove internal bridge from last position
                        CBridgeNode bNode = RemoveBridgeAt(Nodes, parentIndex);

                        // If no matching bridge is found, the leaf keeps its own parent index and
                        // children.
                        if (bNode != null)
                        {
                            // Removes a match found at the top level. Matches found deeper were
                            // already removed from their parent's ChildSections inside
                            // RemoveBridgeAt.
                            Nodes.Remove(bNode);
                            node.ChildSections = bNode.ChildSections;
                            parentIndex = (uint)bNode.bridgeNumber;
                            node.isLooped = bNode.isLooped;
                        }
                    }

                    //Insert leaf to tree view
                    AddNode(Nodes, node, parentIndex);
                }
                //Activate GetDisplayName Button
                if (topology.leaves.Count != 0)
                {
                    // The names button is enabled only when the first leaf has no name yet. An
                    // empty leaf list leaves the button state unchanged.
                    if (topology.leaves[0].strName == null || topology.leaves[0].strName.Equals(""))
                        getDisplayNamesButton.IsEnabled = true;
                    else
                        getDisplayNamesButton.IsEnabled = false;
                }
                //To avoid Darken colors when disabled
                sampleTreeView.IsEnabled = MAXACTIVEDISPLAYS < topology.leaves.Count;
                // A white background is set explicitly so the tree keeps its appearance when
                // IsEnabled is false.
                sampleTreeView.Background = Brushes.White;
            }

            //Remove Bridge After Re-assigning Internal bridges.
            private CBridgeNode RemoveBridgeAt(ObservableCollection<CNode> root, uint index)
            {
                // Only the first item at each level is examined. A matching bridge is removed by
                // the caller one level up; GetDPTopology removes a match at the top level from
                // Nodes. Removing null when nothing was found has no effect.
                CBridgeNode node = null;
                if (root == null)
                {
                    // Not found.
                }
                else
                {
                    // Example: a top-level bridge 0 with child bridge 1, searched for index 1.
                    // Bridge 0 does not match, so the search recurses into its children, finds
                    // bridge 1, and bridge 0's ChildSections removes it.
                    foreach (CNode item in root)
                    {
                        if ((item is CBridgeNode) && item.index == index)
                        {
                            node = (CBridgeNode)item;
                            break;
                        }
                        else
                        {
                            node = RemoveBridgeAt(item.ChildSections, index);
                            item.ChildSections.Remove(node);
                            break;
                        }
                    }
                }
                return node;
            }

            //To reaaragen the leaf or bridge or nodes in the tree view, it is a recursive approach
            private void AddNode(ObservableCollection<CNode> root, CNode newNode, uint parentIndex)
            {
                // A null collection adds nothing, so the node is dropped.
                if (root == null)
                {
                    // not found.
                }
                else
                {
                    if (root.Count == 0)
                    {
                        //It must be first branch(some times leaf)
                        root.Add(newNode);
                        return;
                    }
                    // Only the first node at each level is followed. Example: bridge 0 at the top,
                    // bridge 1 with parent 0 goes under bridge 0, and a leaf with parent 1 finds
                    // index 0 at the top, recurses, and is added under bridge 1. An empty level
                    // takes the node whatever its parent.
                    if (root[0].index == parentIndex)
                    {
                        root[0].ChildSections.Add(newNode);
                    }
                    else
                    {
                        AddNode(root[0].ChildSections, newNode, parentIndex);
                    }
                }
            }

            // Update Leaf Nodes recursively to fill display names. This will be used in leaf nodes.
            private void UpdateLeafNodes(CNode root)
            {
                if (root == null)
                    return;

                //To update the display name to root (leaf have name)
                if (root is CDisplayNode)
                {
                    // Sets the leaf, the one-based port and the display-name request, then assigns
                    // GfxUIDPTopologyInstance. The name is read from the topology only after these
                    // assignments.
                    m_gfxFunc.m_builder.topologyList.topologyList[selectedPortIndex].SelectedLeaf = ((CDisplayNode)root).index;
                    m_gfxFunc.m_builder.topologyList.selectedPort = selectedPortIndex + 1;
                    m_gfxFunc.m_builder.topologyList.IsServiceReq = (uint)EnumUICommunication.DPTOPOLOGY_GETDISPLAYNAME;
                    m_gfxFunc.m_builder.topologyList.GfxUIDPTopologyInstance = m_gfxFunc.m_builder.topologyList;
                    ((CDisplayNode)root).name = string.Copy(m_gfxFunc.m_builder.topologyList.topologyList[selectedPortIndex].leaves[((CDisplayNode)root).index].strName);
                    // Advances the progress bar by one for each display node visited.
                    this.Dispatcher.Invoke(DispatcherPriority.Background, new progressBarDelegate(updateProgressBar));
                }

                //Recursive Update
                foreach (CNode child in root.ChildSections)
                {
                    // Visits all children depth-first, unlike AddNode, which follows only the
                    // first child at each level.
                    UpdateLeafNodes(child);
                }
            }

            private delegate void progressBarDelegate();

            private void updateProgressBar()
            {
                // Called once per display node, so the bar reaches its maximum when every leaf in
                // the tree was visited.
                progressBar.Value = progressBar.Value + 1;
            }

            /// <summary>
            /// Handling Apply button click in AppBar, invokes the Apply Changes
            /// </summary>
            internal void ApplyChanges()
            {
                // The port and the apply-config request are set before GfxUIDPTopologyInstance is
                // assigned. Apply is then disabled, and the topology is refreshed through Init and
                // UpdateDPTopology.
                m_gfxFunc.m_builder.topologyList.selectedPort = selectedPortIndex + 1;
                m_gfxFunc.m_builder.topologyList.IsServiceReq = (uint)EnumUICommunication.DPTOPOLOGY_APPLYCONFIG;
                m_gfxFunc.m_builder.topologyList.GfxUIDPTopologyInstance = m_gfxFunc.m_builder.topologyList;
                this.applyButton.IsEnabled = false;
                UpdateDPTopologyStatus();
            }

            #region UI Helpers
            private void LandscapeUI()
            {
                // Landscape gives column 0 a star width and collapses row 0, then moves
                // PortSelectionContent into PortSelectionGrid. An element can have only one parent
                // panel, so it is removed from the portrait grid before it is added, and the
                // Contains checks make repeated calls harmless.
                this.contentGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                this.contentGrid.RowDefinitions[0].Height = new GridLength(0);
                if (this.PortSelectionGrid_Portrait.Children.Contains(PortSelectionContent))
                {
                    this.PortSelectionGrid_Portrait.Children.Remove(PortSelectionContent);
                }
                if (!this.PortSelectionGrid.Children.Contains(PortSelectionContent))
                {
                    this.PortSelectionGrid.Children.Add(PortSelectionContent);
                    Grid.SetColumn(PortSelectionContent, 1);
                    Grid.SetRow(PortSelectionContent, 0);
                }
                this.tbDPTopologySelectionSubTitle.HorizontalAlignment = HorizontalAlignment.Center;
            }

            private void PortraitUI()
            {
                // Mirror of LandscapeUI: column 0 collapses, row 0 takes 7 star units, and
                // PortSelectionContent moves into PortSelectionGrid_Portrait.
                this.contentGrid.ColumnDefinitions[0].Width = new GridLength(0);
                this.contentGrid.RowDefinitions[0].Height = new GridLength(7, GridUnitType.Star);
                if (this.PortSelectionGrid.Children.Contains(PortSelectionContent))
                {
                    this.PortSelectionGrid.Children.Remove(PortSelectionContent);
                }
                if (!this.PortSelectionGrid_Portrait.Children.Contains(PortSelectionContent))
                {
                    this.PortSelectionGrid_Portrait.Children.Add(PortSelectionContent);
                    Grid.SetColumn(PortSelectionContent, 1);
                    Grid.SetRow(PortSelectionContent, 0);
                }
                this.tbDPTopologySelectionSubTitle.HorizontalAlignment = HorizontalAlignment.Left;
            }

            private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
            {
                // Only children of exactly type ToggleButton are flipped; derived types do not
                // match. Each flip runs DisplayClicked, and a null IsChecked stays null after
                // negation.
                if (sender != null)
                {
                    GroupBox gb = sender as GroupBox;
                    if (gb != null)
                    {
                        StackPanel panel = gb.Content as StackPanel;
                        if (panel != null)
                        {
                            foreach (var item in panel.Children)
                            {
                                if (item.GetType() == typeof(ToggleButton))
                                {
                                    ToggleButton toggleBtn = (ToggleButton)item;
                                    toggleBtn.IsChecked = !toggleBtn.IsChecked;
                                    DisplayClicked(item);
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region Monitor Types
            /// <summary>
            /// Fields follow the Win32 MONITORINFO layout: structure size, monitor rectangle, work
            /// rectangle, flags. size must be set before GetMonitorInfo.
            /// </summary>
            private struct MonitorInfo
            {
                public uint size;
                public MonitorInfoRect monitor;
                public MonitorInfoRect work;
                public uint flags;

                /// <summary>
                /// Compares this monitor's bounds with a Screen's bounds exactly, edge by edge.
                /// </summary>
                public bool SameAs(Screen getScreen)
                {
                    return monitor.left == getScreen.Bounds.Left && monitor.right == getScreen.Bounds.Right &&
                        monitor.top == getScreen.Bounds.Top && monitor.bottom == getScreen.Bounds.Bottom;
                }
            }

            /// <summary>
            /// Callback type for EnumDisplayMonitors; MonitorEnum has this signature.
            /// </summary>
            private delegate bool MonitorEnumDelegate(IntPtr hMonitor, IntPtr hdcMonitor, ref RECT lprcMonitor, IntPtr dwData);

            /// <summary>
            /// Fields in the Win32 RECT order left, top, right, bottom; right and bottom are edges,
            /// not sizes.
            /// </summary>
            private struct MonitorInfoRect
            {
                public int left;
                public int top;
                public int right;
                public int bottom;
            }
            #endregion
        }
}
