using FeatureGenerics;
using FeatureGenerics.DataHandler;
using FeatureGenerics.ViewModel;
using System.Linq;
using Utility;

namespace FeatureClo
{
    #region ViewModelData
    /// <summary>
    /// View model for the lite variant; it subscribes to its own events on construction, so every
    /// instance is live from the start.
    /// </summary>
    public sealed class CloLiteViewModel : CloLiteViewModelData
    {
        public CloLiteViewModel(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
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
            // Events are detached while copying so the bulk copy does not fire a change
            // notification per parameter; one notification is raised afterwards instead.
            UnsubscribeEvents();
            base.Copy(model);
            InvokeViewModelChanged();
            SubscribeEvents();
        }
    }
    #endregion
}  
