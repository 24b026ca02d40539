using System.Data;

using CommLayerInterface;
using FeatureGenerics.Scripts;
using CommLayer;
using Utility;
using NetworkLayout;

/// <summary>
/// Script to communicate with the CloHid feature-set.
/// That'd be: Clo-Hardwired-/HID-features; CloLite-features
/// </summary>
abstract class CloHidFeatureScript : FeatureScript
{
    #region Construction
    /// <summary>
    /// Constructor for CloHidFeatureScript
    /// </summary>
    /// <param name="commManager">Communicationmanager which will be used to communicate with device</param>
    protected CloHidFeatureScript(CommLayer.ICommunicationManager commManager)
        : base(commManager, null)
    {
        // Each table is named after, and keyed by, the same constant that names its single bool
        // column.
        DataTable enable = new DataTable(FeatureSet.CloHid.Enabled);
        DataTable reset = new DataTable(FeatureSet.CloHid.ResetEnabled);

        enable.Columns.Add(FeatureSet.CloHid.Enabled, typeof(bool));
        reset.Columns.Add(FeatureSet.CloHid.ResetEnabled, typeof(bool));

        base.FeatureData.Add(FeatureSet.CloHid.Enabled, enable);
        base.FeatureData.Add(FeatureSet.CloHid.ResetEnabled, reset);
    }
    #endregion

    #region Abstract Members
    /// <summary>
    /// Executes the queued read of the enabled state on the given node
    /// </summary>
    /// <param name="node">The node that will be read</param>
    protected abstract void OnNodeRead(NetworkLayout.NetworkNode node);

    /// <summary>
    /// Handles a message received from the device
    /// </summary>
    /// <param name="message">The received message</param>
    protected abstract void OnMessageReceived(CommunicationMessage message);

    /// <summary>
    /// Executes the queued write of the enabled state on the given node
    /// </summary>
    /// <param name="enabled">The enabled state that will be written</param>
    /// <param name="node">The node that will be written</param>
    protected abstract void ApplyEnabled(bool enabled, NetworkLayout.NetworkNode node);

    /// <summary>
    /// Executes the queued write of the reset flag on the given node
    /// </summary>
    /// <param name="reset">The reset flag that will be written</param>
    /// <param name="node">The node that will be written</param>
    protected abstract void ApplyReset(bool reset, NetworkLayout.NetworkNode node);
    #endregion

    #region General Read/ Write Script Functions
    /// <summary>
    /// Queues a read enable CLO action in the Script and clears the stored FeatureData. 
    /// </summary>
    internal void ReadEnabledState(NetworkLayout.NetworkNode node)
    {
        // =====================================================================
        // Clear currently stored data. 
        // =====================================================================
        base.FeatureData[FeatureSet.CloHid.Enabled].Clear();

        // =====================================================
        // Queue the read action in the pending action queue.
        // =====================================================
        base.QueueAction(() =>
        {
            // The read runs later, when the queue reaches it; the table was cleared beforehand so
            // stale values cannot be mistaken for the read-back.
            OnNodeRead(node);
        }, FeatureSet.CloHid.Enabled, ReadWriteStatus.Pending, node);
    }

    /// <summary>
    /// Queues a write enable CLO action in the pending action queue and clears the stored FeatureData. 
    /// </summary>
    internal void WriteEnabledState(bool enabled, NetworkLayout.NetworkNode node)
    {
        // =====================================================================
        // Clear currently stored data. 
        // =====================================================================
        base.FeatureData[FeatureSet.CloHid.Enabled].Clear();

        // =====================================================
        // Queue the write action in the pending action queue.
        // =====================================================
        base.QueueAction(() =>
        {
            // The enabled and node values are captured now, so later changes to the model do not
            // alter this queued write.
            ApplyEnabled(enabled, node);
        }, FeatureSet.CloHid.Enabled, ReadWriteStatus.Writing, node);
    }

    /// <summary>
    /// Queues a write action for the reset flag and clears the stored FeatureData
    /// </summary>
    /// <param name="reset">The reset flag that will be written</param>
    internal void WriteResetState(bool reset, NetworkLayout.NetworkNode node)
    {
        // =====================================================================
        // Clear currently stored data. 
        // =====================================================================
        FeatureData[FeatureSet.CloHid.ResetEnabled].Clear();

        // Reset is queued as a write under its own key, separate from the enable status.
        base.QueueAction(() =>
        {
            ApplyReset(reset, node);
        }, FeatureSet.CloHid.ResetEnabled, ReadWriteStatus.Writing, node);
    }

    /// <summary>
    /// Method for adding the read-back data to the feature data table
    /// </summary>
    /// <param name="enabled">The read data</param>
    protected void AddEnabledRow(bool enabled)
    {
        // Rows are appended, so callers must clear the table first, as the read and write methods
        // do, to keep one current value.
        base.FeatureData[FeatureSet.CloHid.Enabled].Rows.Add(new object[] { enabled });
    }
    #endregion
}
