// Stand-in for the vendor UI framework MetroIntelGenericUIFramework (UserControls): only the
// members that DPTopologyApp calls.
namespace MetroIntelGenericUIFramework.UserControls
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// The page header: the program's title, the current page's name and the menu items.
    /// </summary>
    public class Header : UserControl
    {
        private readonly TextBlock title = new TextBlock { FontSize = 20, Margin = new Thickness(8) };
        private readonly TextBlock currentPage = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8) };
        private readonly ItemsControl menu = new ItemsControl { VerticalAlignment = VerticalAlignment.Center };

        public Header()
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(title);
            panel.Children.Add(currentPage);
            panel.Children.Add(menu);
            Content = panel;
        }

        public string PageTitle
        {
            get { return title.Text; }
            set { title.Text = value; }
        }

        /// <summary>
        /// Shows the current page's name and the menu items. The stand-in has no use for the
        /// third argument, which callers pass as null.
        /// </summary>
        public void AddMenu(ObservableCollection<string> items, string current, object menuOwner)
        {
            currentPage.Text = current;
            menu.ItemsSource = items;
        }
    }

    /// <summary>
    /// A row of buttons; a click on one raises AppButtonClick with that button as OriginalSource.
    /// </summary>
    public class AppBar : UserControl
    {
        private readonly StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };

        public event RoutedEventHandler AppButtonClick;

        public AppBar()
        {
            Content = buttons;
        }

        public void AddButton(AppBarButton button)
        {
            button.Click += Button_Click;
            buttons.Children.Add(button);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            RoutedEventHandler handler = AppButtonClick;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }

    /// <summary>
    /// An app bar button: its Tag is its text. It shows the text, and the rest image (the first
    /// of rest, hover, pressed, disable) where images are given.
    /// </summary>
    public class AppBarButton : Button
    {
        public enum AppBarButtonType
        {
            Standard,
        }

        public AppBarButton(string text, AppBarButtonType type)
        {
            Tag = text;
            Content = text;
            Margin = new Thickness(4);
            Padding = new Thickness(8, 4, 8, 4);
        }

        public AppBarButton(string text, ObservableCollection<ImageSource> images)
            : this(text, AppBarButtonType.Standard)
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(new Image { Source = images[0], Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0) });
            panel.Children.Add(new TextBlock { Text = text });
            Content = panel;
        }
    }

    /// <summary>
    /// The window's minimise, maximise and close buttons; only the style that is applied.
    /// </summary>
    public class UC_MinMaxClose : UserControl
    {
        public enum MinMaxButtonStyle
        {
            DPTopology_MinMaxCloseStyle,
        }

        public static MinMaxButtonStyle appliedStyle;
    }
}
