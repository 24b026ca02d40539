/*
 * Copies device-reported CLO settings into a CLO view model. The public overload insists on a
 * non-null model of type CLOViewModelData, then narrows the properties to IPropertiesClo. Step
 * value and maximum dim level are written only when the device reports them, and the remaining
 * properties go to ApplyCloProperties.
 */
using System;
using DeviceLayerInterface;
using DeviceLayerInterface.FeatureProperties;
using FeatureClo;
using FeatureGenerics.ViewModel;

internal static partial class CloPropertyMapper
{
    #region DeviceToView model

    public static void ApplyProperties(IDeviceProperties properties, FeatureViewModel model)
    {
        if (model == null)
            throw new ArgumentException(FeatureGenerics.FeatureGenericStrings.Validator_ViewModelIsNull);

        CLOViewModelData modelClo = model as CLOViewModelData;
        if (modelClo == null)
            throw new InvalidCastException(string.Format(FeatureGenerics.FeatureGenericStrings.Validator_ViewModelTypeIncorrect, model.FeatureId));

        // A failed `as` cast yields null here, and the private overload treats null as nothing to
        // apply.
        ApplyProperties(properties as IPropertiesClo, modelClo);
    }
    static void ApplyProperties(IPropertiesClo properties, CLOViewModelData model)
    {
        if (properties == null) return;

        // A zero step value is rejected before it is stored; it would later serve as a divisor
        // when hours are checked against the step size.
        if (properties.BurninHoursClipInterval != null)
        {
            if (properties.BurninHoursClipInterval.Value == 0) throw new InvalidOperationException("CloMessageValidator: model.IntervalBcsRta <= 0");
            model.StepValue = properties.BurninHoursClipInterval.Value;
        }

        if (properties.MaxPowerLevel != null)
            model.MaxDimLevel = properties.MaxPowerLevel.Value;

        ApplyCloProperties(properties, model);
    }
    #endregion
}
