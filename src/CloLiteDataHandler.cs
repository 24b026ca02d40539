using System;
using System.Data;
using System.Collections.Generic;

using FeatureGenerics;
using FeatureGenerics.DataHandler;
using FeatureGenerics.ViewModel;

using FeatureClo;
using Utility;

/// <summary>
/// Moves lite settings between the view model, project files and the device script, and folds
/// device read-backs into the temp model.
/// </summary>
class CloLiteDataHandler : FeatureDataHandlerBase, IFileDataHandler
{
    public CloLiteDataHandler(CloLiteViewModel model)
        : base(model, FeatureSet.CloLite.FeatureId)
    { 
    }

    /// <summary>
    /// The current model of this device
    /// </summary>
    private CloLiteViewModelData Data
    {
        get
        {
            return (CloLiteViewModelData)Model;
        }
    }

    private CloLiteViewModelData NewData
    {
        get
        {
            return (CloLiteViewModelData)TempModel;
        }
    }

    #region IFileDataHandler Memebers
    /// <summary>
    /// Checks whether the current data within the Model is valid for saving
    /// </summary>
    /// <returns></returns>
    public bool IsDataValidForSaving()
    {
        // Saving is allowed only when the whole model validates; GetFeatureData relies on the same
        // check before touching the parameter values.
        return Model.IsValid;
    }

    /// <summary>
    /// Gets the feature data and stores it to a FeatureData object and returns it.
    /// new Items must be added to this method.
    /// </summary>
    /// <param name="allowSaving"></param>
    /// <returns></returns>
    public FeatureData GetFeatureData(bool allowSaving)
    {
        // The returned object always carries the id and version, even when the model is invalid
        // and no items are added.
        FeatureData data = new FeatureData(FeatureId, Model.FeatureIdExtension, Model.FeatureVersion);

        if (Model.IsValid)
        {
            DataTable enableTable, valuesTable;
            FeatureItemData item;

            CloLiteViewModel cloLite = (CloLiteViewModel)Model;
            enableTable = new DataTable();
            // The column name doubles as the item key, so SetFeatureData can find the value by the
            // same constant.
            enableTable.Columns.Add(FeatureSet.CloLite.Enabled, typeof(Boolean));
            enableTable.Rows.Add(Model.FeatureEnabled);

            item = new FeatureItemData()
            {
                ItemName = FeatureSet.CloLite.Enabled,
                FeatureData = enableTable
            };
            data.ItemData.Add(item.ItemName, item);

            valuesTable = new DataTable();
            valuesTable.Columns.Add(FeatureSet.CloLite.MaximumWorkingHours, typeof(Int32));
            valuesTable.Columns.Add(FeatureSet.CloLite.InitialPowerLevel, typeof(Int32));
            // Both values go into a single row; SetFeatureData reads only row zero of this table.
            valuesTable.Rows.Add(cloLite.MaximumWorkingHours.Value, cloLite.InitialPowerLevel.Value);

            item = new FeatureItemData()
            {
                ItemName = FeatureSet.CloLite.Values,
                FeatureData = valuesTable
            };
            data.ItemData.Add(item.ItemName, item);
        }
        else
        {
            string errorHeader = string.Format(FeatureGenericStrings.DataHandler_Error_FeatureDataIsInvalid, FeatureId);
            // Only a header is reported; the message body stays null.
            string errorMessage = null;
            InvokeErrorMessage(errorHeader, errorMessage);
        }

        return data;
    }

    /// <summary>
    /// Checks the features data contains all relevant entries and loads the values
    /// If new features are being added to the device (i.e. feature capabilities) then the
    /// data contained within featureData will not contain all relevant features items
    /// (i.e. the old feature set will be contained in the file).
    /// </summary>
    /// <param name="data"></param>
    /// <param name="allowLoadingEnabled"></param>
    /// <param name="allowLoadingConfiguration"></param>
    /// <returns></returns>
    public FeatureViewModel SetFeatureData(FeatureData data, bool allowLoadingEnabled, bool allowLoadingConfiguration)
    {
        FeatureItemData item;

        // Files missing either item are rejected as a whole, with null returned, rather than
        // loading a partial set.
        if (!data.ItemData.ContainsKey(FeatureSet.CloLite.Enabled) || !data.ItemData.ContainsKey(FeatureSet.CloLite.Values))
        {
            string errorHeader = string.Format(FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, FeatureId);
            string errorMessage = null;
            InvokeErrorMessage(errorHeader, errorMessage);
            return null;
        }

        // Values are applied to a clone so the live model is untouched if a cast below throws on a
        // malformed table.
        CloLiteViewModelData viewModel = (CloLiteViewModelData)Data.Clone();

        item = data.ItemData[FeatureSet.CloLite.Values];
        // The casts assume the table stores Int32 and Boolean, as GetFeatureData writes them;
        // other column types throw InvalidCastException.
        if (allowLoadingConfiguration)
        {
            viewModel.MaximumWorkingHours.Value = (int)item.FeatureData.Rows[0][FeatureSet.CloLite.MaximumWorkingHours];
            viewModel.InitialPowerLevel.Value = (int)item.FeatureData.Rows[0][FeatureSet.CloLite.InitialPowerLevel];
        }

        item = data.ItemData[FeatureSet.CloLite.Enabled];
        if (allowLoadingEnabled)
        {
            viewModel.FeatureEnabled = (Boolean)item.FeatureData.Rows[0][FeatureSet.CloLite.Enabled];
        }

        // The result is validated but returned even if invalid; callers must check its validity.
        viewModel.Validate();

        return viewModel;
    }
    #endregion

    /// <summary>
    /// Method for reading the values of this device
    /// </summary>
    public override void ReadConfiguration()
    {
        ExecuteReadWriteFunction(() =>
        {
            ((CloScript)base.Script).ReadValues(base.ReadNode);
        }, FeatureSet.CloLite.Values);
    }

    public override void ReadEnabled()
    {
        ExecuteReadWriteFunction(()=>{
            ((CloScript)base.Script).ReadEnabled(base.ReadNode);
        }, FeatureSet.CloLite.Enabled);
    }

    /// <summary>
    /// Method for writing the values of this device
    /// </summary>
    public override void WriteConfiguration()
    {
        CloLiteViewModel model = (CloLiteViewModel)base.Model;
        List<CloScene> scenes = new List<CloScene>();
        // Working hours are divided by StepValue to get device step units; with StepValue 100,
        // 2500 hours becomes step 25. Integer division drops any remainder.
        foreach (FeatureClo.CLOScene scene in model.GenerateSchedule().Parameters)
        {
            scenes.Add( new CloScene(scene.WorkingHours.Value / model.StepValue, scene.DimLevel.Value));
        }
        /* Dim level and Working hours */
        ExecuteReadWriteFunction(() =>
        {
            ((CloScript)base.Script).WriteValues(scenes, base.WriteNode);
        }, FeatureSet.CloLite.Values);

    }

    public override void WriteEnabled()
    {
        ExecuteReadWriteFunction(()=>{
            ((CloScript)base.Script).WriteEnabled(Data.FeatureEnabled, base.WriteNode);
        }, FeatureSet.CloLite.Enabled);
    }

    /// <summary>
    /// Method for handling incomming notifications or read-back data 
    /// </summary>
    /// <param name="featureName"></param>
    public override void HandleFeatureDataReceived(string featureName)
    {
        // Read-backs go to NewData (the temp model), not to the live Model.
        DataTable featureData = base.Script.GetData(featureName);
        if (featureName == FeatureSet.CloLite.Enabled)
        {
            NewData.FeatureEnabled = (bool)featureData.Rows[0][FeatureSet.CloLite.Enabled];
        }
        if( featureName == FeatureSet.CloLite.Values )
        {
            /* Working hours and dim levels */
            ReadValues(featureData, NewData);
        }
    }

    /// <summary>
    /// Method for updating the relevant values in the model based on any changes to the featureData
    /// </summary>
    /// <param name="data"></param>
    private void ReadValues(DataTable data, CloLiteViewModelData model)
    {
        CLOScene newScene;
        int workingHours;
        int dimLevel;

        ContainerParameter<CLOScene> actualSchedule = new ContainerParameter<CLOScene>("MyCLOSchedule", "");

        foreach (DataRow row in data.Rows)
        {
            // Device steps are multiplied back by StepValue, the inverse of WriteConfiguration;
            // step 25 with StepValue 100 gives 2500 hours. Each row becomes one scene in order.
            workingHours = (int)row["WorkingHours"] * model.StepValue;
            dimLevel = (int)row["DimLevel"];
            newScene = new CLOScene(NewData.StepValue, NewData.MaximumWorkingHours.Max, NewData.InitialPowerLevel.Max);
            newScene.WorkingHours.Value = workingHours;
            newScene.DimLevel.Value = dimLevel;
            actualSchedule.Parameters.Add(newScene);
        }
        // The whole schedule is replaced, so an empty table leaves an empty schedule.
        NewData.SetSchedule(actualSchedule);
    }
}
