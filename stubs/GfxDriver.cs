// Stand-in for the graphics driver, which can't be had here. It simulates one adapter, read from
// GfxAdapter.xml next to the exe (the build copies stubs/GfxAdapter.xml there); without that file
// there is no adapter: chipset 0 and no ports. Edit the file to simulate other hardware.
namespace GfxUIMetro
{
    using DPTopologyApp;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// The simulated adapter as GfxAdapter.xml holds it: its chipset id and, per port, the
    /// topology with the displays' names and active flags.
    /// </summary>
    public class GfxAdapter
    {
        public int chipsetID;
        public List<DPTopology> ports = new List<DPTopology>();
    }

    internal static class GfxDriver
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(GfxAdapter));
        private static readonly GfxAdapter adapter = Load();

        private static GfxAdapter Load()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GfxAdapter.xml");
            if (!File.Exists(path))
            {
                return new GfxAdapter();
            }
            using (StreamReader reader = new StreamReader(path))
            {
                return (GfxAdapter)serializer.Deserialize(reader);
            }
        }

        internal static int GetChipsetID()
        {
            return adapter.chipsetID;
        }

        /// <summary>
        /// Answers a request by its IsServiceReq: read the topology, read one display's name, or
        /// make the given displays the active ones of the selected port.
        /// </summary>
        internal static void ServiceRequest(DPTopologies request, List<CDisplayNode> activeDisplays)
        {
            switch ((EnumUICommunication)request.IsServiceReq)
            {
                case EnumUICommunication.DPTOPOLOGY_GETTOPOLOGY:
                    // A copy, whose names stay empty until the window asks for them.
                    StringWriter copy = new StringWriter();
                    serializer.Serialize(copy, adapter);
                    request.topologyList = ((GfxAdapter)serializer.Deserialize(new StringReader(copy.ToString()))).ports;
                    request.topologyList.ForEach(topology => topology.leaves.ForEach(leaf => leaf.strName = string.Empty));
                    request.totalPorts = request.topologyList.Count;
                    break;
                case EnumUICommunication.DPTOPOLOGY_GETDISPLAYNAME:
                    DPTopology port = request.topologyList[request.selectedPort - 1];
                    port.leaves[port.SelectedLeaf].strName = adapter.ports[request.selectedPort - 1].leaves[port.SelectedLeaf].strName;
                    break;
                case EnumUICommunication.DPTOPOLOGY_APPLYCONFIG:
                    List<DPTopologyLeaf> leaves = adapter.ports[request.selectedPort - 1].leaves;
                    for (int i = 0; i < leaves.Count; i++)
                    {
                        leaves[i].bActiveDisplay = activeDisplays.Exists(display => display.index == i);
                    }
                    break;
            }
        }
    }
}
