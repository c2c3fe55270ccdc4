// Stand-in for the vendor UI framework MetroIntelGenericUIFramework (CustomControls): only the
// members that DPTopologyApp calls.
namespace MetroIntelGenericUIFramework.CustomControls
{
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// The framework's window base: a plain WPF window.
    /// </summary>
    public class MetroStyledWindow : Window
    {
    }

    public enum GfxMessageBoxImage
    {
        Warning = MessageBoxImage.Warning,
    }

    public enum GfxMessageBoxButton
    {
        Okay = MessageBoxButton.OK,
    }

    public static class GfxMessageBoxControl
    {
        /// <summary>
        /// Shows a modal message box owned by the given window. The stand-in hands on to WPF's
        /// MessageBox, which centres on its owner and has its own button texts.
        /// </summary>
        public static void ShowDialogMe(Window owner, WindowStartupLocation startupLocation, string message, string caption, GfxMessageBoxImage image, GfxMessageBoxButton button, List<string> buttonTexts, bool showCheckBox, int defaultButton, string checkBoxText)
        {
            MessageBox.Show(owner, message, caption, (MessageBoxButton)button, (MessageBoxImage)image);
        }
    }
}
