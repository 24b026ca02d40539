// Stand-in for the host framework's device layer: the device properties that the host reads from
// a device and hands to a plug-in, and the kinds of Clo graph line.
namespace DeviceLayerInterface
{
    public interface IDeviceProperties
    {
    }

    public enum CloScheduleGraphLine
    {
        Clo,
        DownhillClo
    }
}

namespace DeviceLayerInterface.FeatureProperties
{
    /// <summary>
    /// The Clo limits of a device; a null value means the device does not state it.
    /// </summary>
    public interface IPropertiesClo : IDeviceProperties
    {
        int? BurninHoursClipInterval { get; }

        int? MaxPowerLevel { get; }
    }

    public class PropertiesClo : IPropertiesClo
    {
        public int? BurninHoursClipInterval { get; set; }

        public int? MaxPowerLevel { get; set; }
    }
}
