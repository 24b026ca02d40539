#region Using Directives

using System.Data;
using Caltavex.GraphicalLayout.Networking.CommLayer;

#endregion

namespace FeatureClo
{
    /// <summary>
    /// This class implements a handler class for Clo HID data.
    /// </summary>
    internal class CloHidDataHandler : FeatureGenerics.DataHandler.FeatureDataHandlerBase, FeatureGenerics.DataHandler.IFileDataHandler
    {
        #region - Class Constructor -

        /// <summary>
        /// Class constructor. Instantiates the class and initializes it.
        /// </summary>
        /// <param name="model">View model of the Clo HID feature.</param>
        public CloHidDataHandler(CloHidViewModel model) : base(model, Utility.FeatureSet.CloHid.FeatureId)
        {
        }

        #endregion

        #region - Public Support Properties -

        /// <summary>
        /// This property returns a typed reference to the Model property.
        /// </summary>
        private CloHidViewModelData CurrentModel
        {
            // Throws InvalidCastException if the base was built with a model that is not a
            // CloHidViewModelData.
            get { return (CloHidViewModelData)Model; }
        }

        /// <summary>
        /// This property returns a typed reference to the TempModel property.
        /// </summary>
        private CloHidViewModelData CurrentTempModel
        {
            get { return (CloHidViewModelData)TempModel; }
        }


        /// <summary>
        /// Gets whether the data of the feature is valid for saving to file.
        /// </summary>
        /// <returns>True if valid, false otherwise.</returns>
        public bool IsDataValidForSaving()
        {
            return Model.IsValid;
        }

        #endregion

        #region - Public Loading Methods -

        /// <summary>
        /// This method returns a feature data object for the current feature.
        /// </summary>
        /// <param name="allowSaving">True to allow saving, false otherwise.</param>
        /// <returns>A reference to a new feature data object.</returns>
        public FeatureGenerics.DataHandler.FeatureData GetFeatureData(bool allowSaving)
        {
            FeatureGenerics.DataHandler.FeatureItemData tPart;

            // This feature saves only the enabled table; the reset flag is never written to a
            // file.
            FeatureGenerics.DataHandler.FeatureData fData = new FeatureGenerics.DataHandler.FeatureData(FeatureId, Model.FeatureIdExtension, Model.FeatureVersion);

            // An invalid model returns a FeatureData object with no items, not null.
            if (!Model.IsValid)
            {
                string tString = string.Format(FeatureGenerics.FeatureGenericStrings.DataHandler_Error_FeatureDataIsInvalid, FeatureId);

                InvokeErrorMessage(tString);

                return fData;
            }

            #region - Part - Enabled - Table -

            DataTable enabledTable = new DataTable();
            enabledTable.Columns.Add(Utility.FeatureSet.CloHid.Enabled, typeof(bool));

            // The table holds exactly one row, which SetFeatureData reads as row 0.
            enabledTable.Rows.Add(new object[] { Model.FeatureEnabled });

            tPart = new FeatureGenerics.DataHandler.FeatureItemData()
            {
                ItemName = Utility.FeatureSet.CloHid.Enabled,
                FeatureData = enabledTable
            };

            fData.ItemData.Add(tPart.ItemName, tPart);

            #endregion

            return fData;
        }

        /// <summary>
        /// This method sets the feature data object on the feature. This is often data that has been read from a file but may have been retrieved anyhow.
        /// </summary>
        /// <param name="data">A reference to the feature data object to get data from.</param>
        /// <param name="allowLoadingEnabled">True to allow loading enabled.</param>
        /// <param name="allowLoadingConfiguration">True to allow loading configuration.</param>
        /// <returns>A reference to the loaded feature view model. If an error occurred null is returned.</returns>
        public FeatureGenerics.ViewModel.FeatureViewModel SetFeatureData(FeatureGenerics.DataHandler.FeatureData data, bool allowLoadingEnabled, bool allowLoadingConfiguration)
        {
            FeatureGenerics.DataHandler.FeatureItemData featureStreamData;

            #region - Validate Incoming Data -

            // Only the enabled item is needed. Extra items in the data are ignored, and the reset
            // flag is taken from the clone as it stands.
            if (!(data.ItemData.ContainsKey(Utility.FeatureSet.CloHid.Enabled)))
            {
                string tString = string.Format(FeatureGenerics.FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, FeatureId);

                InvokeErrorMessage(tString);

                return null;
            }

            #endregion

            #region - Create and Prepare Features -

            // The clone keeps the live model untouched until the caller accepts the result.
            CloHidViewModelData tModel = (CloHidViewModelData)CurrentModel.Clone();

            #endregion

            #region - Feature - Enabled - Values -

            featureStreamData = data.ItemData[Utility.FeatureSet.CloHid.Enabled];

            // An empty table throws IndexOutOfRangeException, and a non-boolean value throws
            // InvalidCastException.
            if (allowLoadingEnabled)
            {
                tModel.FeatureEnabled = (bool)featureStreamData.FeatureData.Rows[0][Utility.FeatureSet.CloHid.Enabled];
            }

            #endregion

            #region - Prepare Possible Brought Forward Model Data -

            // Validation runs after loading so it sees the state that was loaded.
            tModel.Validate();

            #endregion

            return tModel;
        }

        #endregion

        #region - Reading Methods Implementation -

        /// <summary>
        /// This method reads the enabled state of the feature.
        /// </summary>
        public override void ReadEnabled()
        {
            ExecuteReadWriteFunction(OnReadEnabled, Utility.FeatureSet.CloHid.Enabled);
        }

        #endregion

        #region - Writing Methods Implementation -

        /// <summary>
        /// This method writes the configuration into the unit.
        /// </summary>
        public override void WriteConfiguration()
        {
            // The reset is sent only while the flag is true. A false flag writes nothing, so this
            // never sends a cleared reset to the unit.
            if (CurrentModel.Reset.Value)
            {
                ExecuteReadWriteFunction(OnWriteResetEnabled, Utility.FeatureSet.CloHid.ResetEnabled);
            }
        }


        /// <summary>
        /// This method writes the enable status into the unit.
        /// </summary>
        public override void WriteEnabled()
        {
            // This writes the enabled state from Model, independently of the reset write in
            // WriteConfiguration.
            ExecuteReadWriteFunction(OnWriteEnabled, Utility.FeatureSet.CloHid.Enabled);
        }

        #endregion

        #region - Feature Specific Implementations -

        /// <summary>
        /// This method handles incoming feature specific data from the remote device.
        /// </summary>
        /// <param name="featureName">The name of the feature to gather and handle the data for.</param>
        public override void HandleFeatureDataReceived(string featureName)
        {
            // Only the enabled item is handled; data under any other feature name is not fetched.
            if (featureName == Utility.FeatureSet.CloHid.Enabled)
            {
                #region - Read Enabled State -

                DataTable data = this.Script.GetData(featureName);

                CurrentTempModel.FeatureEnabled = (bool)data.Rows[0][Utility.FeatureSet.CloHid.Enabled];

                // After the enabled state comes back from the unit, the temporary reset flag is
                // cleared, so a model taken from a read never asks for another reset.
                CurrentTempModel.Reset.Value = false;

                #endregion
            }
        }

        #endregion

        #region - Feature Specific Read and Write Value Methods -

        /// <summary>
        /// This support method reads the current enable state feature data.
        /// </summary>
        private void OnReadEnabled()
        {
            ((CloHidFeatureScript)Script).ReadEnabledState(ReadNode);
        }

        /// <summary>
        /// This support method writes the current reset enabled state.
        /// </summary>
        private void OnWriteResetEnabled()
        {
            ((CloHidFeatureScript)Script).WriteResetState(CurrentModel.Reset.Value, WriteNode);
        }

        /// <summary>
        /// This support method writes the current enabled state.
        /// </summary>
        private void OnWriteEnabled()
        {
            ((CloHidFeatureScript)Script).WriteEnabledState(Model.FeatureEnabled, WriteNode);
        }

        #endregion
    }
}
