/*
 * Three plug-in classes register the Clo, CloLite and CloHid entries of FeatureSet, each reporting
 * its identifier from there and acting as a factory for the matching data handler, script and view
 * model. A caller asks GetScript by id and gets null for any id the feature does not handle. Only
 * the Clo plug-in fills a new view model from device properties; the CloLite and CloHid plug-ins
 * leave the model as created.
 */
using Utility;

namespace FeatureClo
{
    public class FeatureClo : FeatureGenerics.Interfaces.IFeaturePlugin
    {
        #region Implementation of IFeaturePlugin

        public string FeatureId
        {
            get { return FeatureSet.Clo.FeatureId; }
        }

        #endregion

        #region Implementation of IFeaturePlugin

        public FeatureGenerics.DataHandler.FeatureDataHandlerBase GetDataHandler(FeatureGenerics.ViewModel.FeatureViewModel viewModel, IFeatures featureSet, FeatureGenerics.DataHandler.PrivilegesData privilegesData = null)
        {
            // The `as` cast gives the handler null when the model is not a CLOViewModel.
            return new CloDataHandler(viewModel as CLOViewModel);
        }

        public FeatureGenerics.Scripts.FeatureScript GetScript(string scriptId, CommLayer.ICommunicationManager commManager, object specialParametersObject = null)
        {
            switch (scriptId)
            {
                // This plug-in answers two script ids: CloScriptName gives CloScript2 and
                // CloToFlashGroupScriptName gives CloLiteScript, the same script CloLite returns.
                case CloConstant.CloScriptName:
                    return new CloScript2(commManager);
                case CloConstant.CloToFlashGroupScriptName:
                    return new CloLiteScript(commManager);
                default: return null;
            }
        }

        public FeatureGenerics.ViewModel.FeatureViewModel GetViewModel(int featureVersion, string featureId, string readableName, object specialParametersObject = null)
        {
            // The view model takes its id and name from FeatureSet, so the featureId, readableName
            // and specialParametersObject arguments have no effect.
            return new CLOViewModel(FeatureSet.Clo.FeatureId, FeatureSet.Clo.ShortName, featureVersion);
        }

        public void InitializeViewModel(DeviceLayerInterface.IDeviceProperties properties, FeatureGenerics.ViewModel.FeatureViewModel viewModel,
                                        NetworkLayout.NetworkNode readNode = null)
        {
            // Throws when the model is null or not a CLOViewModelData; properties without CLO
            // support are ignored.
            CloPropertyMapper.ApplyProperties(properties, viewModel);
        }

        #endregion
    }

    public class FeatureCloLite : FeatureGenerics.Interfaces.IFeaturePlugin
    {
        #region Implementation of IFeaturePlugin

        public string FeatureId
        {
            get { return FeatureSet.CloLite.FeatureId; }
        }

        #endregion

        #region Implementation of IFeaturePlugin

        public FeatureGenerics.DataHandler.FeatureDataHandlerBase GetDataHandler(FeatureGenerics.ViewModel.FeatureViewModel viewModel, IFeatures featureSet, FeatureGenerics.DataHandler.PrivilegesData privilegesData = null)
        {
            // Hands the handler null when the model is not a CloLiteViewModel.
            return new CloLiteDataHandler(viewModel as CloLiteViewModel);
        }

        public FeatureGenerics.Scripts.FeatureScript GetScript(string scriptId, CommLayer.ICommunicationManager commManager, object specialParametersObject = null)
        {
            switch (scriptId)
            {
                // Only the flash-group script is offered; the main CLO script id returns null
                // here.
                case CloConstant.CloToFlashGroupScriptName:
                    return new CloLiteScript(commManager);
                default: return null;
            }
        }

        public FeatureGenerics.ViewModel.FeatureViewModel GetViewModel(int featureVersion, string featureId, string readableName, object specialParametersObject = null)
        {
            return new CloLiteViewModel(FeatureSet.CloLite.FeatureId, FeatureSet.CloLite.ShortName, featureVersion);
        }

        /// <summary>
        /// Left empty: device properties are not applied to a CloLite model.
        /// </summary>
        public void InitializeViewModel(DeviceLayerInterface.IDeviceProperties properties, FeatureGenerics.ViewModel.FeatureViewModel viewModel, NetworkLayout.NetworkNode readNode = null)
        {
        }

        #endregion
    }

    public class FeatureCloHid : FeatureGenerics.Interfaces.IFeaturePlugin
    {
        #region Implementation of IFeaturePlugin

        public string FeatureId
        {
            get { return FeatureSet.CloHid.FeatureId; }
        }

        #endregion

        #region Implementation of IFeaturePlugin

        public FeatureGenerics.DataHandler.FeatureDataHandlerBase GetDataHandler(FeatureGenerics.ViewModel.FeatureViewModel viewModel, IFeatures featureSet, FeatureGenerics.DataHandler.PrivilegesData privilegesData = null)
        {
            return new CloHidDataHandler(viewModel as CloHidViewModel);
        }

        public FeatureGenerics.Scripts.FeatureScript GetScript(string scriptId, CommLayer.ICommunicationManager commManager, object specialParametersObject = null)
        {
            switch (scriptId)
            {
                case CloConstant.CloHidScriptName:
                    // The HID script id is served by a BankCommandController.
                    return new BankCommandController(commManager);
                default: return null;
            }
        }

        public FeatureGenerics.ViewModel.FeatureViewModel GetViewModel(int featureVersion, string featureId, string readableName, object specialParametersObject = null)
        {
            // As in the other plug-ins, the id and name come from FeatureSet, not from the
            // arguments.
            return new CloHidViewModel(FeatureSet.CloHid.FeatureId, FeatureSet.CloHid.ShortName, featureVersion);
        }

        /// <summary>
        /// Left empty, as for CloLite.
        /// </summary>
        public void InitializeViewModel(DeviceLayerInterface.IDeviceProperties properties, FeatureGenerics.ViewModel.FeatureViewModel viewModel, NetworkLayout.NetworkNode readNode = null)
        {
        }

        #endregion
    }
}
