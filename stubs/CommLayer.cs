// Stand-in for the host's communication layer: the node of a device on the bus, the message a
// read brings back, and the interface of the manager that talks to the device.
namespace NetworkLayout
{
    /// <summary>
    /// A device on the bus; the communication manager keeps each node's memory apart.
    /// </summary>
    public class NetworkNode
    {
    }
}

namespace CommLayerInterface
{
    public class CommunicationMessage
    {
        public byte[] Data { get; set; }
    }
}

namespace CommLayer
{
    using NetworkLayout;

    public interface ICommunicationManager
    {
        byte[] ReadMemoryBank(NetworkNode node, ushort memoryBank, byte address, byte length);

        void WriteMemoryBank(NetworkNode node, ushort memoryBank, byte address, byte[] data);

        void WriteCommandEntry(NetworkNode node, ushort command, byte entry, byte[] data, bool waitForAcknowledge);
    }
}
