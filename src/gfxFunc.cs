namespace GfxUIMetro
{
    using DPTopologyApp;
    using System.Collections.Generic;

    /// <summary>
    /// The low-level functionality class: hands the window's requests on to the graphics driver.
    /// </summary>
    public class gfxFunc
    {
        public static string appName = "DP Topology";

        public DPTopologyBuilder m_builder = new DPTopologyBuilder();

        // 0: no graphics chipset.
        public int GetChipsetID()
        {
            return GfxDriver.GetChipsetID();
        }

        public void callServiceLayer(ref object aService)
        {
            GfxDriver.ServiceRequest((DPTopologies)aService, m_builder.activeDisplays);
        }
    }

    public class DPTopologyBuilder
    {
        public List<CDisplayNode> activeDisplays = new List<CDisplayNode>();
        public DPTopologies topologyList = new DPTopologies();
    }

    public enum EnumUICommunication
    {
        DPTOPOLOGY_GETTOPOLOGY = 1,
        DPTOPOLOGY_GETDISPLAYNAME,
        DPTOPOLOGY_APPLYCONFIG,
    }

    /// <summary>
    /// The topologies of all ports, and the request that goes with them: IsServiceReq says what
    /// is asked, and setting GfxUIDPTopologyInstance sends it.
    /// </summary>
    public class DPTopologies
    {
        public delegate void StateChangedDelegate(object aService);

        public event StateChangedDelegate StatesChanged;

        public int totalPorts;
        // 1-based.
        public int selectedPort;
        public uint IsServiceReq;
        public List<DPTopology> topologyList = new List<DPTopology>();

        public DPTopologies GfxUIDPTopologyInstance
        {
            set
            {
                StateChangedDelegate handler = this.StatesChanged;
                if (handler != null)
                {
                    handler(value);
                }
            }
        }
    }

    /// <summary>
    /// One port's topology: its bridges (branches) and displays (leaves).
    /// </summary>
    public class DPTopology
    {
        public List<DPTopologyBranch> branches = new List<DPTopologyBranch>();
        public List<DPTopologyLeaf> leaves = new List<DPTopologyLeaf>();
        public int SelectedLeaf;
    }

    public class DPTopologyBranch
    {
        public uint parentIndex;
        public DPTopologyRAD rad = new DPTopologyRAD();
        public bool bLooped;
    }

    public class DPTopologyLeaf
    {
        public uint parentIndex;
        public DPTopologyRAD rad = new DPTopologyRAD();
        public bool bActiveDisplay;
        public bool bHasInternalBridge;
        public bool bOSAwareDisplay;
        public string strName;
    }

    /// <summary>
    /// Relative address: the link count from the port, and the address bytes.
    /// </summary>
    public class DPTopologyRAD
    {
        public byte ucTotalLinkCount;
        public byte[] ucAddress = new byte[0];
    }
}
