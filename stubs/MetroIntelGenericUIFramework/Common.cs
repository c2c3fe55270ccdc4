// Stand-in for the vendor UI framework MetroIntelGenericUIFramework (Common): only the members
// that DPTopologyApp calls.
namespace MetroIntelGenericUIFramework.Common
{
    using System.Windows;
    using System.Windows.Media;

    public static class Utils
    {
        /// <summary>
        /// The screen's scale factors: 1.0 at 96 dpi.
        /// </summary>
        public static void GetDPI(ref double x, ref double y)
        {
            DpiScale dpi = VisualTreeHelper.GetDpi(Application.Current.MainWindow);
            x = dpi.DpiScaleX;
            y = dpi.DpiScaleY;
        }

        /// <summary>
        /// The running application's string resource of that key, and "" when there is none.
        /// </summary>
        public static string LoadResource(string key)
        {
            return Application.Current.TryFindResource(key) as string ?? string.Empty;
        }
    }
}
