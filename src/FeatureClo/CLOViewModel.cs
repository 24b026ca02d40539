using FeatureGenerics.ViewModel;

namespace FeatureClo
{
    /// <summary>
    /// Represents an instance of an CLO viewmodel.
    /// </summary>
    public sealed class CLOViewModel : CLOViewModelData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CLOViewModel"/> class.
        /// </summary>
        /// <param name="featureId">The feature Id.</param>
        /// <param name="readableName">The readable name.</param>
        /// <param name="featureVersion">The feature version.</param>
        /// <param name="featureIdExtension">The feature extension Id.</param>
        public CLOViewModel(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
            : base(featureId, readableName, featureVersion, featureIdExtension)
        {
           // Handlers are attached once at construction. Copy detaches and reattaches them.
           SubscribeEvents(); 
        }

        /// <summary>
        /// Copy the values of the model.
        /// </summary>
        /// <param name="model">Feature to copy from.</param>
        public override void Copy(FeatureViewModel model)
        {
            // Handlers are detached while base.Copy sets the values and reattached afterwards. A
            // single change notification is then raised at the end.
            this.UnsubscribeEvents();
            base.Copy(model);
            this.SubscribeEvents();
            this.InvokeViewModelChanged(true);
        }
    }
}
