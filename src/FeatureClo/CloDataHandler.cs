#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using Caltavex.GraphicalLayout.Networking.CommLayer;


#endregion

namespace FeatureClo
{
    /// <summary>
    /// This class implements a handler class for Clo data.
    /// </summary>
    internal class CloDataHandler : FeatureGenerics.DataHandler.FeatureDataHandlerBase, FeatureGenerics.DataHandler.IFileDataHandler
    {
        #region - Class Constructor -

        /// <summary>
        /// Class constructor. Instantiates the class and initializes it.
        /// </summary>
        /// <param name="model">View model of the Clo feature.</param>
        public CloDataHandler(CLOViewModel model) : base(model, Utility.FeatureSet.Clo.FeatureId)
        {
        }

        #endregion

        #region - Public Support Properties -

        /// <summary>
        /// This property returns a typed reference to the Model property.
        /// </summary>
        private CLOViewModelData CurrentModel
        {
            // Throws InvalidCastException if the base was built with a model that is not a
            // CLOViewModelData.
            get { return (CLOViewModelData)Model; }
        }

        /// <summary>
        /// This property returns a typed reference to the TempModel property.
        /// </summary>
        private CLOViewModelData CurrentTempModel
        {
            get { return (CLOViewModelData)TempModel; }
        }

        /// <summary>
        /// Gets whether the data of the feature is valid for saving to file.
        /// </summary>
        /// <returns>True if valid, false otherwise.</returns>
        public bool IsDataValidForSaving()
        {
            // Uses the same check that GetFeatureData applies before it fills any tables.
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
            DataTable configurationData;

            FeatureGenerics.DataHandler.FeatureData fData = new FeatureGenerics.DataHandler.FeatureData(FeatureId, Model.FeatureIdExtension, Model.FeatureVersion);

            // An invalid model still returns a FeatureData object with the identifiers set but no
            // items, so callers cannot treat a non-null result as proof that anything was saved.
            if (!Model.IsValid)
            {
                string tString = string.Format(FeatureGenerics.FeatureGenericStrings.DataHandler_Error_FeatureDataIsInvalid, FeatureId);

                InvokeErrorMessage(tString);

                return fData;
            }

            #region - Part - Enabled - Table -

            DataTable enabledTable = new DataTable();
            enabledTable.Columns.Add(Utility.FeatureSet.Clo.Enabled, typeof(bool));

            // The enabled table always holds exactly one row, which SetFeatureData and
            // HandleFeatureDataReceived read as row 0.
            enabledTable.Rows.Add(new object[] { Model.FeatureEnabled });

            tPart = new FeatureGenerics.DataHandler.FeatureItemData()
            {
                ItemName = Utility.FeatureSet.Clo.Enabled,
                FeatureData = enabledTable
            };

            // Item names act as dictionary keys, and SetFeatureData looks for exactly these two
            // names, so they must stay in step with it.
            fData.ItemData.Add(tPart.ItemName, tPart);

            #endregion

            #region - Part - Configuration - Table -

            // This throws InvalidOperationException when StepValue is zero, and the exception
            // leaves this method without being caught.
            configurationData = GetConfigurationData();

            tPart = new FeatureGenerics.DataHandler.FeatureItemData()
            {
                ItemName = Utility.FeatureSet.Clo.Values,
                FeatureData = configurationData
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
            DataTable clo;

            #region - Validate Incoming Data -

            // Both items must be present. A file that lacks either one loads nothing and returns
            // null rather than a partial model.
            if (!(data.ItemData.ContainsKey(Utility.FeatureSet.Clo.Enabled) &&
                  data.ItemData.ContainsKey(Utility.FeatureSet.Clo.Values)))
            {
                string tString = string.Format(FeatureGenerics.FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, FeatureId);

                InvokeErrorMessage(tString);

                return null;
            }

            #endregion

            #region - Create and Prepare Features -

            // The changes go into a clone, so the live model is untouched until the caller takes
            // the returned one; an exception below leaves it unchanged too.
            CLOViewModelData tModel = (CLOViewModelData)CurrentModel.Clone();

            #endregion

            #region - Feature - Enabled - Values -

            featureStreamData = data.ItemData[Utility.FeatureSet.Clo.Enabled];

            // This expects at least one row holding a boolean. An empty table throws
            // IndexOutOfRangeException, and a DBNull value throws InvalidCastException.
            if (allowLoadingEnabled)
            {
                tModel.FeatureEnabled = (bool)featureStreamData.FeatureData.Rows[0][Utility.FeatureSet.Clo.Enabled];
            }

            #endregion

            #region - Feature - Clo - Values -

            featureStreamData = data.ItemData[Utility.FeatureSet.Clo.Values];

            clo = featureStreamData.FeatureData;

            // Stored working hours are in step units; here they are multiplied back by the clone's
            // StepValue.
            if (allowLoadingConfiguration)
            {
                SetConfigurationData(clo, tModel);
            }

            #endregion

            #region - Prepare Possible Brought Forward Model Data -

            // Validation runs only after both parts are loaded, so it sees the complete state.
            tModel.Validate();

            #endregion

            return tModel;
        }

        #endregion

        #region - Reading Methods Implementation -

        /// <summary>
        /// This method reads data from the unit into the temporary model clone. This method must read data for all properties that are loaded into the actual model just here into the temporary model clone.
        /// This method will only be called for transfer mode where the loaded data is actually used.
        /// </summary>
        public override void ReadConfiguration()
        {
            // This reading only puts data into TempModel through HandleFeatureDataReceived; Model
            // is left as it is.
            ExecuteReadWriteFunction(OnReadConfigurationData, Utility.FeatureSet.Clo.Values);
        }

        /// <summary>
        /// This method reads the enabled state of the feature.
        /// </summary>
        public override void ReadEnabled()
        {
            ExecuteReadWriteFunction(OnReadEnabled, Utility.FeatureSet.Clo.Enabled);
        }

        #endregion

        #region - Writing Methods Implementation -

        /// <summary>
        /// This method writes the configuration into the unit.
        /// </summary>
        public override void WriteConfiguration()
        {
            // The values are taken from Model, not TempModel, and are already divided by
            // StepValue.
            DataTable clo = GetConfigurationData();

            List<CloScene> scenes = new List<CloScene>();
            foreach (DataRow row in clo.Rows)
            {
                // The unboxing casts need int cells, which GetConfigurationData guarantees by the
                // column types it declares.
                scenes.Add(new CloScene((int)row[Utility.FeatureSet.Clo.WorkingHours], (int)row[Utility.FeatureSet.Clo.DimLevel]));
            }
            // The scene list is built before the call, so a zero StepValue throws before any write
            // is attempted.
            ExecuteReadWriteFunction(() => { ((CloScript)Script).WriteValues(scenes, this.WriteNode); }, Utility.FeatureSet.Clo.Values);
        }


        /// <summary>
        /// This method writes the enable status into the unit.
        /// </summary>
        public override void WriteEnabled()
        {
            ExecuteReadWriteFunction(OnWriteEnabled, Utility.FeatureSet.Clo.Enabled);
        }

        #endregion

        #region - Feature Specific Implementations -

        /// <summary>
        /// This method handles incoming feature specific data from the remote device.
        /// </summary>
        /// <param name="featureName">The name of the feature to gather and handle the data for.</param>
        public override void HandleFeatureDataReceived(string featureName)
        {
            // The data is fetched before the switch, even for feature names that no case handles
            // and that are then ignored.
            DataTable data = Script.GetData(featureName);

            switch (featureName)
            {
                case Utility.FeatureSet.Clo.Enabled:
                    #region - Read Enabled State -

                    CurrentTempModel.FeatureEnabled = (bool)data.Rows[0][Utility.FeatureSet.Clo.Enabled];

                    #endregion
                    break;
                case Utility.FeatureSet.Clo.Values:
                    #region - Read the data -

                    // Loading into TempModel clears its current schedule first, so a table with no
                    // rows leaves an empty schedule.
                    this.SetConfigurationData(data, CurrentTempModel);

                    #endregion
                    break;
            }
        }

        /// <summary>
        /// This support method returns the current implemented data in a data table.
        /// </summary>
        /// <returns>A reference to a new DataTable.</returns>
        private DataTable GetConfigurationData()
        {
            // This is cast to CLOViewModel, while the properties above cast Model to
            // CLOViewModelData, so Model has to satisfy both.
            CLOViewModel clo = (CLOViewModel)Model;

            int stepValue = clo.StepValue;
            // StepValue is a divisor below, so zero is refused before any table is built.
            if (stepValue == 0)
            {
                throw new InvalidOperationException("Step value cannot be zero");
            }
            DataTable featureData = new DataTable();
            featureData.Columns.Add(Utility.FeatureSet.Clo.WorkingHours, typeof(int));
            featureData.Columns.Add(Utility.FeatureSet.Clo.DimLevel, typeof(int));
            foreach (var scene in clo.Schedule.Parameters)
            {
                var row = featureData.NewRow();
                // Integer division drops the remainder. With StepValue 3600 and 9000 working
                // hours, 2 is stored, and loading it back gives 7200.
                row[Utility.FeatureSet.Clo.WorkingHours] = scene.WorkingHours.Value / stepValue;
                row[Utility.FeatureSet.Clo.DimLevel] = scene.DimLevel.Value;
                featureData.Rows.Add(row);
            }

            return featureData;
        }

        /// <summary>
        /// This support method sets the current data into the model based on a data table with data.
        /// </summary>
        /// <param name="data">A reference to the data table.</param>
        /// <param name="model">A reference to the model to use.</param>
        private void SetConfigurationData(DataTable data, CLOViewModelData model)
        {
            // This is the multiplier used on load, which must equal the divisor used on save for
            // values to survive a round trip.
            int stepValue = model.StepValue;
            if (stepValue == 0)
            {
                throw new InvalidOperationException("Step value cannot be zero");
            }
            // The schedule is replaced, not merged. If a row throws part way through, the rows
            // already added stay and the rest are lost.
            model.Schedule.Parameters.Clear();
            foreach (DataRow row in data.Rows)
            {
                CLOScene scene;
                int dimLevel;
                int workingHours;

                // The product is not checked for overflow; it can go beyond MaxBurningHours, and
                // the range set below then governs it.
                workingHours = (int)row[Utility.FeatureSet.Clo.WorkingHours] * model.StepValue;
                dimLevel = (int)row[Utility.FeatureSet.Clo.DimLevel];
                scene = new CLOScene(model.StepValue, model.MaxBurningHours, model.MaxDimLevel);
                // Max and Min are set before Value, so the value is judged against this model's
                // ranges and not against defaults.
                scene.WorkingHours.Max = model.MaxBurningHours;
                scene.WorkingHours.Min = 0;
                scene.DimLevel.Max = model.MaxDimLevel;
                scene.DimLevel.Min = 0;
                scene.WorkingHours.Value = workingHours;
                scene.DimLevel.Value = dimLevel;
                model.Schedule.Parameters.Add(scene);
            }
        }

        #endregion

        #region - Feature Specific Read and Write Value Methods -

        /// <summary>
        /// This support method reads the current configuration data.
        /// </summary>
        private void OnReadConfigurationData()
        {
            ((CloScript)Script).ReadValues(ReadNode);
        }

        /// <summary>
        /// This support method reads the current enable state feature data.
        /// </summary>
        private void OnReadEnabled()
        {
            ((CloScript)Script).ReadEnabled(ReadNode);
        }

        /// <summary>
        /// This support method writes the current enabled state.
        /// </summary>
        private void OnWriteEnabled()
        {
            ((CloScript)Script).WriteEnabled(CurrentModel.FeatureEnabled, WriteNode);
        }

        #endregion
    }
}
