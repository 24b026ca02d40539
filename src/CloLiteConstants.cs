/// <summary>
/// Contains the parameter dictionary keys for <see cref="FeatureClo.CloLiteViewModelData"/>
/// </summary>
internal static class CloLiteConstants
{
    #region [Constant fields]

    /// <summary>
    /// Readable name of the maximum working hours parameter (used for parameter dictionary retrieval in model)
    /// </summary>
    public static string MaximumWorkingHoursReadableName => "MaximumWorkingHours";

    /// <summary>
    /// Readable name of the initial power level parameter (used for parameter dictionary retrieval in model)
    /// </summary>
    public static string InitialPowerLevelReadableName => "InitialPowerLevel";
    #endregion
}
