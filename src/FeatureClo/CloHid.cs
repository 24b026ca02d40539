using System.Collections.Generic;
using System.Linq;

using FeatureGenerics.ViewModel;
using FeatureGenerics.Scripts;
using CommLayerInterface;
using Utility;
using CommLayer;

using NetworkLayout;

namespace FeatureClo
{
    /// <summary>
    /// Sealed view model for the hardwired variant; subscribes to its own events on construction.
    /// </summary>
    public sealed class CloHidViewModel : CloHidViewModelData
    {
        /// <summary>
        /// Constructor of the CLO view model.
        /// </summary>
        /// <param name="readableName">The readable name of the feature</param>
        /// <param name="featureId">The unique Id of the feature that will be used to identify this feature</param>
        /// <param name="featureVersion">The version of the feature's view model and its dependencies</param>
        /// <param name="featureIdExtension">An additional, optional feature ID extension for features that only differ in spec sheet info</param>
        public CloHidViewModel(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
            : base(featureId, readableName, featureVersion, featureIdExtension)
        {
            SubscribeEvents();
        }

        /// <summary>
        /// A copy constructor that performs a copy of all parameters and flags from one view model 
        /// to another.
        /// </summary>
        /// <param name="model">The model that will be copied</param>
        public override void Copy(FeatureViewModel model)
        {
            // Events are detached during the copy so only the single InvokeViewModelChanged below
            // is raised.
            UnsubscribeEvents();
            base.Copy(model);
            InvokeViewModelChanged();
            SubscribeEvents();
        }
    }

    /// <summary>
    /// Base view model for the hardwired variant, holding the enable flag and the reset parameter.
    /// </summary>
    public class CloHidViewModelData : FeatureViewModel
    {
        /// <summary>
        /// Constructor of the CLO view model.
        /// </summary>
        /// <param name="readableName">The readable name of the feature</param>
        /// <param name="featureId">The unique Id of the feature that will be used to identify this feature</param>
        /// <param name="featureVersion">The version of the feature's view model and its dependencies</param>
        /// <param name="featureIdExtension">An additional, optional feature ID extension for features that only differ in spec sheet info</param>
        public CloHidViewModelData(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
            : base(featureId, readableName, featureVersion, featureIdExtension)
        {
            // The dictionary must exist before Reset is touched, since Reset looks up its entry in
            // it.
            InitializeParameterDictionary();
            _enabled = false;
            // Reset starts false so constructing a model never requests a factory reset.
            Reset.Value = false;
        }

        #region CloHidViewModelData copy constructor
        /// <summary>
        /// A copy constructor for the CLO feature view model
        /// </summary>
        /// <param name="model">The view model that will be copied</param>
        private CloHidViewModelData(CloHidViewModelData model)
            : base(model.FeatureId, model.ReadableName, model.FeatureVersion, model.FeatureIdExtension)
        {
            InitializeParameterDictionary();
            // The dictionary is rebuilt before the copy so the clone gets its own parameter
            // objects to copy into.
            base.Copy(model);
        }

        /// <summary>
        /// Creates a deepclone of this object (via copy constructor).
        /// </summary>
        /// <returns>A deep-copy of this object</returns>
        public override object Clone()
        {
            return new CloHidViewModelData(this);
        }
        #endregion

        /// <summary>
        /// Checks if this instance of CLO view model equals given view model
        /// </summary>
        /// <param name="other">Other CLO view model to compare with</param>
        /// <param name="compareEnable">if True compares the FeatureEnabled attribute. If false the enable is igonored</param>
        /// <param name="compareConfiguration">if true the values of the inner parameters are compared </param>
        /// <returns></returns>
        public override bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            CloHidViewModelData cloOther = other as CloHidViewModelData;
            if (cloOther == null)
            {
                return false;
            }

            // Configuration is never compared, whatever compareConfiguration says; only enable
            // support, version and, optionally, the enable state count.
            bool result = (HasEnabled == cloOther.HasEnabled);

            result &= (this.FeatureVersion == cloOther.FeatureVersion);

            // Wether the Features should be compared or not is determined by the parameters
            if (compareEnable)
            {
                result &= (this.FeatureEnabled == cloOther.FeatureEnabled);
            }

            return result;
        }

        /// <summary>
        /// Method for copying specific parameters from the model to this instance
        /// </summary>
        /// <param name="model">The model that will be copied</param>
        public override void Copy(FeatureViewModel model)
        {
            base.Copy(model);
            InvokeViewModelChanged();
        }

        /// <summary>
        /// Method for initializing all parameters, which will be added to the <see cref="Parameters">parameter dictionary.</see>
        /// </summary>
        public sealed override void InitializeParameterDictionary()
        {
            // Reset is the only parameter; the enable flag lives on the base view model, not in
            // this dictionary.
            Parameters = new Dictionary<string, Parameter>()
            {
                { Names.ViewModelParameters.Reset, new Parameter<bool>(Names.ViewModelParameters.Reset, Strings.CloHidResetReadableName) }
            };
        }

        #region CloHidViewModelData Parameters
        /// <summary>
        /// The reset parameter used for resetting the device back to factory default
        /// </summary>
        public Parameter<bool> Reset { get { return (Parameter<bool>)Parameters[Names.ViewModelParameters.Reset]; } }
        #endregion

    }
}
