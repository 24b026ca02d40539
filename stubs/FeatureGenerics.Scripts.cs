// Stand-in for the host framework's script layer (namespace FeatureGenerics.Scripts) and the
// plug-in interface (FeatureGenerics.Interfaces). A script queues its reads and writes; the host
// runs the queue, and after each read tells the data handler that data has been received.
using System;
using System.Collections.Generic;
using System.Data;
using CommLayer;
using CommLayerInterface;
using NetworkLayout;

namespace FeatureGenerics.Scripts
{
    public enum ReadWriteStatus
    {
        Pending,
        Read,
        Writing,
        Write
    }

    public abstract class FeatureScript
    {
        private readonly ICommunicationManager _commManager;
        private readonly Queue<(Action Action, string FeatureName, ReadWriteStatus Status)> _actions = new Queue<(Action, string, ReadWriteStatus)>();

        protected FeatureScript(ICommunicationManager commManager, object specialParametersObject)
        {
            _commManager = commManager;
        }

        /// <summary>
        /// Raised with the feature name once a queued read has run.
        /// </summary>
        public event Action<string> FeatureDataReceived;

        protected Dictionary<string, DataTable> FeatureData { get; } = new Dictionary<string, DataTable>();

        public abstract List<ushort> UsedMemoryBanks();

        public DataTable GetData(string featureName)
        {
            return FeatureData[featureName];
        }

        /// <summary>
        /// Runs the queued actions in order, as the host does; a read (Read or Pending) is followed
        /// by FeatureDataReceived.
        /// </summary>
        public void RunQueuedActions()
        {
            while (_actions.Count > 0)
            {
                var queued = _actions.Dequeue();
                queued.Action();
                if (queued.Status == ReadWriteStatus.Read || queued.Status == ReadWriteStatus.Pending)
                {
                    FeatureDataReceived?.Invoke(queued.FeatureName);
                }
            }
        }

        protected void QueueAction(Action action, string featureName, ReadWriteStatus status, NetworkNode node)
        {
            _actions.Enqueue((action, featureName, status));
        }

        protected void ReadMemoryBank(ushort memoryBank, byte address, byte length, Action<CommunicationMessage> callback, NetworkNode node)
        {
            callback(new CommunicationMessage { Data = _commManager.ReadMemoryBank(node, memoryBank, address, length) });
        }

        protected void WriteMemoryBank(ushort memoryBank, byte address, byte[] data, NetworkNode node)
        {
            _commManager.WriteMemoryBank(node, memoryBank, address, data);
        }

        /// <summary>
        /// The stand-in runs one action at a time, so a bank needs no lock.
        /// </summary>
        protected void LockMemoryBank(ushort memoryBank, NetworkNode node)
        {
        }

        protected void UnlockMemoryBank(ushort memoryBank, NetworkNode node)
        {
        }

        protected void WriteCommandEntry(ushort command, byte entry, byte[] data, NetworkNode node, bool waitForAcknowledge)
        {
            _commManager.WriteCommandEntry(node, command, entry, data, waitForAcknowledge);
        }
    }
}

namespace FeatureGenerics.Interfaces
{
    using DeviceLayerInterface;
    using FeatureGenerics.DataHandler;
    using FeatureGenerics.Scripts;
    using FeatureGenerics.ViewModel;
    using Utility;

    public interface IFeaturePlugin
    {
        string FeatureId { get; }

        FeatureDataHandlerBase GetDataHandler(FeatureViewModel viewModel, IFeatures featureSet, PrivilegesData privilegesData = null);

        FeatureScript GetScript(string scriptId, ICommunicationManager commManager, object specialParametersObject = null);

        FeatureViewModel GetViewModel(int featureVersion, string featureId, string readableName, object specialParametersObject = null);

        void InitializeViewModel(IDeviceProperties properties, FeatureViewModel viewModel, NetworkNode readNode = null);
    }
}
