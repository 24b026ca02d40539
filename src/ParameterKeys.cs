/*
 * Fixed string keys for CLO parameters; ScheduleKey names the entry where CLOViewModelData keeps
 * its scene container.
 */
using FeatureGenerics;
using NetworkLayout;

internal static class ParameterKeys
{
    public static string ScheduleKey { get { return "CLO_Schedule"; } }
    public static string SceneKey { get { return "CLO_Scene"; } }
    public static string DimLevelKey { get { return "CLO_DimLevel"; } }
    public static string WorkingHoursKey { get { return "CLO_WorkingHours"; } }
}
