/*
 * Describes the tree of bridges and displays that the window shows for a port, where each node
 * holds its children. A display's active flag is mirrored into the shared builder's activeDisplays
 * list, reached through MainWindow.m_gfxFunc, and its name raises PropertyChanged so bound views
 * refresh.
 */
namespace DPTopologyApp
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// A node of the topology tree: a bridge or a display, with the nodes below it.
    /// </summary>
    public class CNode
    {
        /// <summary>
        /// For displays, applying a configuration compares this with each leaf's position in the
        /// selected port's leaves, so a display marks active the leaf whose position equals it.
        /// </summary>
        public int index { get; set; }
        public int bridgeNumber { get; set; }
        public bool isBridge { get; set; }
        public byte RADLinkCount { get; set; }
        public byte[] RADAddress { get; set; }
        public Visibility isLooped { get; set; }
        public ObservableCollection<CNode> ChildSections { get; set; } = new ObservableCollection<CNode>();
    }

    public class CBridgeNode : CNode
    {
    }

    public class CDisplayNode : CNode, INotifyPropertyChanged
    {
        private bool _bDisplayActive;
        private string _name;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool bInternalBridge { get; set; }
        public bool IsOSAware { get; set; }
        public ImageSource DisplayImageType { get; set; }

        /// <summary>
        /// An active display keeps itself in the builder's activeDisplays, the set that Apply
        /// sends to the driver.
        /// </summary>
        public bool bDisplayActive
        {
            get
            {
                return _bDisplayActive;
            }
            set
            {
                // Returning early on an unchanged value keeps the list free of duplicates, since
                // setting true twice would otherwise add the node twice.
                if (value == _bDisplayActive)
                {
                    return;
                }
                _bDisplayActive = value;
                if (value)
                {
                    MainWindow.m_gfxFunc.m_builder.activeDisplays.Add(this);
                }
                else
                {
                    MainWindow.m_gfxFunc.m_builder.activeDisplays.Remove(this);
                }
            }
        }

        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                // Copying the handler first means a subscriber removed after the null check cannot
                // make the call fail, and the event argument must match the property name for
                // bindings to update.
                PropertyChangedEventHandler handler = this.PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("name"));
                }
            }
        }
    }
}
