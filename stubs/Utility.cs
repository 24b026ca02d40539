// Stand-in for the host framework's Utility assembly: the feature ids, short names and item names
// of the three Clo features, and the shared parameter names. The item names are one set of plain
// names, so the Lite feature reads the tables that the Clo script stores.
namespace Utility
{
    public static class FeatureSet
    {
        public static class Clo
        {
            public const string FeatureId = "Clo";
            public const string ShortName = "CLO";
            public const string Enabled = "Enabled";
            public const string Values = "Values";
            public const string WorkingHours = "WorkingHours";
            public const string DimLevel = "DimLevel";
        }

        public static class CloLite
        {
            public const string FeatureId = "CloLite";
            public const string ShortName = "CLO Lite";
            public const string Enabled = Clo.Enabled;
            public const string Values = Clo.Values;
            public const string MaximumWorkingHours = "MaximumWorkingHours";
            public const string InitialPowerLevel = "InitialPowerLevel";
        }

        public static class CloHid
        {
            public const string FeatureId = "CloHid";
            public const string ShortName = "CLO HID";
            public const string Enabled = Clo.Enabled;
            public const string ResetEnabled = "ResetEnabled";
        }
    }

    /// <summary>
    /// The feature set of a device, as the host hands it to a plug-in.
    /// </summary>
    public interface IFeatures
    {
    }

    public static class Names
    {
        public static class ViewModelParameters
        {
            public const string Reset = "Reset";
        }
    }
}
