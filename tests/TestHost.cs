/*
 * Builds the objects that a test needs in place of the host: one CommunicationManager device, one
 * network node and a list of error headers. Join gives a plug-in's data handler its script, device
 * and node. WriteAll and ReadAll queue the enabled step and then the configuration step before
 * running the queue. Bank reads device memory directly, so a test can check what a script wrote.
 */
using System.Collections.Generic;
using Caltavex.GraphicalLayout.Networking.CommLayer;
using CommLayer;
using DeviceLayerInterface.FeatureProperties;
using FeatureClo;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Interfaces;
using FeatureGenerics.ViewModel;
using NetworkLayout;

namespace FeatureCloTests
{
    /// <summary>
    /// Does the host's part for a test: one stand-in device and node, and the plug-ins joined as
    /// the host joins them.
    /// </summary>
    internal sealed class TestHost
    {
        public CommunicationManager Device { get; } = new CommunicationManager();
        public NetworkNode Node { get; } = new NetworkNode();
        /// <summary>
        /// Holds only the header of each error, not its message.
        /// </summary>
        public List<string> Errors { get; } = new List<string>();

        /// <summary>
        /// Gives a full CLO model set up as the property mapper sets it up, with a maximum power
        /// level of 100 and a chosen step that defaults to 1000.
        /// </summary>
        public static CLOViewModel CloModel(int step = 1000)
        {
            var plugin = new FeatureClo.FeatureClo();
            var model = (CLOViewModel)plugin.GetViewModel(1, plugin.FeatureId, null);
            plugin.InitializeViewModel(new PropertiesClo { BurninHoursClipInterval = step, MaxPowerLevel = 100 }, model);
            return model;
        }

        public FeatureDataHandlerBase Join(IFeaturePlugin plugin, FeatureViewModel model, string scriptId, ICommunicationManager device = null)
        {
            FeatureDataHandlerBase handler = plugin.GetDataHandler(model, null);
            // Subscribed before any read or write, so no error raised by the handler is lost.
            handler.ErrorMessage += (header, message) => Errors.Add(header);
            // Uses the shared device unless a test passes its own, as the short-reply test does.
            handler.Script = plugin.GetScript(scriptId, device ?? Device);
            // The same node is used for reading and writing, so anything written can be read back.
            handler.ReadNode = Node;
            handler.WriteNode = Node;
            return handler;
        }

        public static void WriteAll(FeatureDataHandlerBase handler)
        {
            handler.WriteEnabled();
            handler.WriteConfiguration();
            // Both steps are only queued until this call, which runs them in the order they were
            // queued.
            handler.Script.RunQueuedActions();
        }

        public static void ReadAll(FeatureDataHandlerBase handler)
        {
            handler.ReadEnabled();
            handler.ReadConfiguration();
            handler.Script.RunQueuedActions();
        }

        public byte[] Bank(ushort memoryBank, byte address, byte length)
        {
            return Device.ReadMemoryBank(Node, memoryBank, address, length);
        }
    }
}
