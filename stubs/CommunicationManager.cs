// Stand-in for the host's communication manager together with the devices on the bus: it keeps
// each node's memory banks as bytes, returns what is read, stores what is written and records the
// command entries sent. It does not know what a command does, so a command entry changes no bank.
using System;
using System.Collections.Generic;
using CommLayer;
using NetworkLayout;

namespace Caltavex.GraphicalLayout.Networking.CommLayer
{
    public class CommunicationManager : ICommunicationManager
    {
        /// <summary>
        /// Large enough for any byte address followed by any byte length.
        /// </summary>
        private const int MEMORY_BANK_SIZE = 512;

        private readonly Dictionary<(NetworkNode, ushort), byte[]> _memoryBanks = new Dictionary<(NetworkNode, ushort), byte[]>();

        public List<CommandEntry> CommandEntries { get; } = new List<CommandEntry>();

        public byte[] ReadMemoryBank(NetworkNode node, ushort memoryBank, byte address, byte length)
        {
            byte[] data = new byte[length];
            Array.Copy(GetMemoryBank(node, memoryBank), address, data, 0, length);
            return data;
        }

        public void WriteMemoryBank(NetworkNode node, ushort memoryBank, byte address, byte[] data)
        {
            Array.Copy(data, 0, GetMemoryBank(node, memoryBank), address, data.Length);
        }

        public void WriteCommandEntry(NetworkNode node, ushort command, byte entry, byte[] data, bool waitForAcknowledge)
        {
            CommandEntries.Add(new CommandEntry(node, command, entry, (byte[])data.Clone(), waitForAcknowledge));
        }

        /// <summary>
        /// A bank that was never written reads as zeros.
        /// </summary>
        private byte[] GetMemoryBank(NetworkNode node, ushort memoryBank)
        {
            if (!_memoryBanks.TryGetValue((node, memoryBank), out byte[] bank))
            {
                bank = new byte[MEMORY_BANK_SIZE];
                _memoryBanks.Add((node, memoryBank), bank);
            }
            return bank;
        }
    }

    public record CommandEntry(NetworkNode Node, ushort Command, byte Entry, byte[] Data, bool WaitForAcknowledge);
}
