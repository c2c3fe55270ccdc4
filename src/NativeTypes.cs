namespace GfxUIMetro
{
    using System.Runtime.InteropServices;

    public enum WM
    {
        GETMINMAXINFO = 0x0024,
    }

    public struct POINT
    {
        public int X;
        public int Y;
    }

    public struct MINMAXINFO
    {
        public POINT ptReserved;
        public POINT ptMaxSize;
        public POINT ptMaxPosition;
        public POINT ptMinTrackSize;
        public POINT ptMaxTrackSize;
    }

    /// <summary>
    /// The Win32 MONITORINFO layout; size is preset for GetMonitorInfo.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class MONITORINFO
    {
        public int size = Marshal.SizeOf(typeof(MONITORINFO));
        public WindowCoordinates rcMonitor;
        public WindowCoordinates rcWork;
        public int flags;
    }

    /// <summary>
    /// The Win32 RECT layout.
    /// </summary>
    public struct WindowCoordinates
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public int Width
        {
            get { return Right - Left; }
        }

        public int Height
        {
            get { return Bottom - Top; }
        }
    }

    /// <summary>
    /// The Win32 WINDOWPLACEMENT layout.
    /// </summary>
    public struct WindowProperties
    {
        public int length;
        public int flags;
        public int showCmd;
        public POINT minPosition;
        public POINT maxPosition;
        public WindowCoordinates normalPosition;
    }

    /// <summary>
    /// The window placement kept in user settings, with a normal rectangle for each orientation.
    /// </summary>
    public struct GfxWindowProperties
    {
        public int length;
        public int flags;
        public int showCmd;
        public POINT minPosition;
        public POINT maxPosition;
        public WindowCoordinates landscapePosition;
        public WindowCoordinates portraitPosition;
    }
}
