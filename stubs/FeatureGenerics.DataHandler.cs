// Stand-in for the host framework's data handler layer (namespace FeatureGenerics.DataHandler):
// the base of a feature's data handler, which the host joins to a script and to the nodes it reads
// and writes, and the feature data that the host saves to and loads from a project file.
using System;
using System.Collections.Generic;
using System.Data;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using NetworkLayout;

namespace FeatureGenerics.DataHandler
{
    public class PrivilegesData
    {
    }

    public class FeatureItemData
    {
        public string ItemName { get; set; }

        public DataTable FeatureData { get; set; }
    }

    /// <summary>
    /// Only the host's project file reads the feature's id and version; the stand-in keeps the items.
    /// </summary>
    public class FeatureData
    {
        public FeatureData(string featureId, int? featureIdExtension, int featureVersion)
        {
        }

        public Dictionary<string, FeatureItemData> ItemData { get; } = new Dictionary<string, FeatureItemData>();
    }

    public interface IFileDataHandler
    {
        bool IsDataValidForSaving();

        FeatureData GetFeatureData(bool allowSaving);

        FeatureViewModel SetFeatureData(FeatureData data, bool allowLoadingEnabled, bool allowLoadingConfiguration);
    }

    public abstract class FeatureDataHandlerBase
    {
        private FeatureScript _script;

        /// <summary>
        /// TempModel starts as a clone of the model; reads from the device land in it.
        /// </summary>
        protected FeatureDataHandlerBase(FeatureViewModel model, string featureId)
        {
            Model = model;
            TempModel = (FeatureViewModel)model?.Clone();
            FeatureId = featureId;
        }

        /// <summary>
        /// Raised with a header and an optional message when the handler reports an error.
        /// </summary>
        public event Action<string, string> ErrorMessage;

        public FeatureViewModel Model { get; }
        public FeatureViewModel TempModel { get; }
        public string FeatureId { get; }
        public NetworkNode ReadNode { get; set; }
        public NetworkNode WriteNode { get; set; }

        /// <summary>
        /// Set by the host; the handler then hears of each read that the script has run.
        /// </summary>
        public FeatureScript Script
        {
            get { return _script; }
            set
            {
                if (_script != null)
                {
                    _script.FeatureDataReceived -= HandleFeatureDataReceived;
                }
                _script = value;
                if (_script != null)
                {
                    _script.FeatureDataReceived += HandleFeatureDataReceived;
                }
            }
        }

        public virtual void ReadConfiguration()
        {
        }

        public virtual void ReadEnabled()
        {
        }

        public virtual void WriteConfiguration()
        {
        }

        public virtual void WriteEnabled()
        {
        }

        public abstract void HandleFeatureDataReceived(string featureName);

        protected void ExecuteReadWriteFunction(Action function, string featureName)
        {
            function();
        }

        protected void InvokeErrorMessage(string header, string message = null)
        {
            ErrorMessage?.Invoke(header, message);
        }
    }
}
