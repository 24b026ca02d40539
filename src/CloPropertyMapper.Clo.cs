using DeviceLayerInterface.FeatureProperties;
using FeatureClo;

internal static partial class CloPropertyMapper
{
    #region Clo mapping

    /// <summary>
    /// Gives the model its default schedule within the device limits already set on it, so a model
    /// initialised from a device holds a valid schedule.
    /// </summary>
    static void ApplyCloProperties(IPropertiesClo properties, CLOViewModelData model)
    {
        model.DefaultSchedule();
    }
    #endregion
}
