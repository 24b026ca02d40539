using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CommLayer;
using CommLayerInterface;
using FeatureGenerics.Scripts;
using NetworkLayout;
using Utility;

namespace FeatureClo
{
	/// <summary>
	/// Handles all interactions with a CLO-enabled secondary
	/// </summary>
	public abstract class CloScript : FeatureScript
	{
		#region Constructors
		/// <summary>
		/// Constructor, creates the <see cref="DataTable"/> used to store the feature's device data
		/// </summary>
		/// <param name="commManager">The communication manager used for all communication calls</param>
		protected CloScript(ICommunicationManager commManager) : base(commManager, null)
		{
			// Each table is keyed in FeatureData by the same name it is given. Enabled holds a
			// single bool column; Values holds one row per scene.
			DataTable enabledTable = new DataTable(FeatureSet.Clo.Enabled);
			enabledTable.Columns.Add(FeatureSet.Clo.Enabled, typeof(bool));
			DataTable valuesTable = new DataTable(FeatureSet.Clo.Values);
			valuesTable.Columns.Add(FeatureSet.Clo.WorkingHours, typeof(int));
			valuesTable.Columns.Add(FeatureSet.Clo.DimLevel, typeof(int));

			FeatureData.Add(FeatureSet.Clo.Enabled, enabledTable);
			FeatureData.Add(FeatureSet.Clo.Values, valuesTable);
		}
		#endregion Constructors

		#region Properties and constants
		/// <summary>
		/// The max number of scenes supported (fixed in hardware)
		/// </summary>
		private const int MAX_NUMBER_OF_SCENES = 16;
		#endregion Properties & constants

		#region Public methods

		/// <summary>
		/// Reads the enable-state of the CLO feature
		/// </summary>
		/// <param name="node">The node to address</param>
		public void ReadEnabled(NetworkNode node)
		{
			// The table is cleared after the read is queued, so stale rows are gone before the
			// read data is stored through StoreEnabledData.
			QueueAction(() => ReadEnabledData(node), FeatureSet.Clo.Enabled, ReadWriteStatus.Read, node);
			FeatureData[FeatureSet.Clo.Enabled].Clear();
		}

		/// <summary>
		/// Writes the enable-state of the CLO feature
		/// </summary>
		/// <param name="enabled">True if the feature should be enabled</param>
		/// <param name="node">The node to address</param>
		public void WriteEnabled(bool enabled, NetworkNode node)
		{
			QueueAction(() => WriteEnabledData(enabled, node), FeatureSet.Clo.Enabled, ReadWriteStatus.Write, node);
			FeatureData[FeatureSet.Clo.Enabled].Rows.Clear();
		}

		/// <summary>
		/// Reads the config stored on the node
		/// </summary>
		/// <param name="node">The node to address</param>
		public void ReadValues(NetworkNode node)
		{
			QueueAction(() => ReadValuesData(node), FeatureSet.Clo.Values, ReadWriteStatus.Read, node);
			FeatureData[FeatureSet.Clo.Values].Clear();
		}

		/// <summary>
		/// Writes the specified list of scenes to the secondary
		/// </summary>
		/// <param name="scenes">The list of scenes</param>
		/// <param name="node">The node to send to</param>
		/// <remarks>Do not apply the selected scene here. Note that you need to copy the scene to avoid an instant updated of the ViewModel's SelectedCLOScene</remarks>
		public void WriteValues(List<CloScene> scenes, NetworkNode node)
		{
			// The checks run in order: null, then empty, then over the hardware limit. All run
			// before anything is queued or cleared.
			if (scenes == null)
			{
				throw new ArgumentNullException(@"Scenes list cannot be null");
			}

			if (scenes.Any() == false)
			{
				throw new ArgumentException(Strings.CloNotEnoughScenes);
			}

			// The device holds exactly MAX_NUMBER_OF_SCENES slots, so a longer list cannot be
			// written.
			if (scenes.Count > MAX_NUMBER_OF_SCENES)
			{
				throw new ArgumentException(String.Format(Strings.CloTooManyScenes, MAX_NUMBER_OF_SCENES));
			}

			// Duplicates are removed first, so padding fills the slots the removed entries freed.
			List<CloScene> newScenesList = CloUtility.RemoveDuplicateScenes(scenes);
			// Pads the list to exactly 16 entries before it is sent.
			AddDefaultScenes(newScenesList);
			
			FeatureData[FeatureSet.Clo.Values].Clear();
			// The lambda captures the new padded list, not the caller's list.
			QueueAction(() => WriteValuesData(newScenesList, node), FeatureSet.Clo.Values, ReadWriteStatus.Write, node);
		}

		#endregion Public methods

		#region Private methods

		/// <summary>
		/// Takes in account that we have support for 16 scenes in the HW. Add the last scene into the empty slots
		/// </summary>
		/// <param name="scenes"></param>
		private void AddDefaultScenes(List<CloScene> scenes)
		{
			// Fills every free hardware slot with a copy of the last scene. For example, 3 scenes
			// become 16, the last 13 of them equal to scene 3. New instances are created rather
			// than repeating one reference.
			CloScene lastSceneInList = scenes.Last();

			// A list that already has 16 or more entries is left unchanged.
			while (scenes.Count < MAX_NUMBER_OF_SCENES)
			{
				scenes.Add(new CloScene(lastSceneInList.Time, lastSceneInList.DimLevel));
			}
		}
		#endregion Private methods

		#region Protected methods
		
		/// <summary>
		/// Stores the enabled-state in the feature's <see cref="DataTable"/> for properties changed events
		/// </summary>
		/// <param name="enabled">The enabled-state we received</param>
		protected void StoreEnabledData(bool enabled)
		{
			FeatureData[FeatureSet.Clo.Enabled].Rows.Add(enabled);
		}

		/// <summary>
		///  Stores the scenes in the feature's <see cref="DataTable"/> for properties changed events
		/// </summary>
		/// <param name="scenes">The list of received scenes</param>
		protected void StoreValuesData(List<CloScene> scenes)
		{
			// Duplicates from the device, such as padded slots, are dropped before storing. This
			// means the table can hold fewer than 16 rows.
			foreach (CloScene scene in CloUtility.RemoveDuplicateScenes(scenes))
			{
                // The column order matches the constructor: working hours, then dim level.
                FeatureData[FeatureSet.Clo.Values].Rows.Add(scene.Time, scene.DimLevel);
			}
		}
		#endregion Protected methods


		/// <summary>
		/// Starts the Read operation
		/// </summary>
		/// <param name="node">The node to read from</param>
		protected abstract void ReadEnabledData(NetworkNode node);

		/// <summary>
		/// Starts the Read operation of the scene information
		/// </summary>
		/// <param name="node">The node to read from</param>
		protected abstract void ReadValuesData(NetworkNode node);

		/// <summary>
		/// Starts the Write operation of the 'enabled' state
		/// </summary>
		/// <param name="enabled">True if enabled, false otherwise</param>
		/// <param name="node">The node to send to</param>
		protected abstract void WriteEnabledData(bool enabled, NetworkNode node);

		/// <summary>
		/// Starts the Write operation of the scene information
		/// </summary>
		/// <param name="scenes">The list of <see cref="CloScene"/></param>
		/// <param name="node">The node to send to</param>
		protected abstract void WriteValuesData(List<CloScene> scenes, NetworkNode node);

		/// <summary>
		/// Handles resopnses on green detailed logging (a structured green message) for the 'enabled' state of the feature. Used for debugging purposes in the GUI
		/// </summary>
		/// <param name="message">The message that has been recieved</param>
		protected abstract void HandleEnabledData(CommunicationMessage message);

		/// <summary>
		/// Handles resopnses on green detailed logging (a structured green message) for the scene information of the feature. Used for debugging purposes in the GUI
		/// </summary>
		/// <param name="message">The message that has been recieved</param>
		protected abstract void HandleValuesData(CommunicationMessage message);
	}
}
