/*
 * Reads a state byte from each node's memory bank and writes enabled or reset flags back as
 * command entries, with every bank, offset, length and mask taken from ResourceLookup by index.
 * OnNodeRead passes OnMessageReceived as the read's callback, which turns the masked byte into an
 * enabled row.
 */
using CommLayer;
using CommLayerInterface;
using NetworkLayout;
using System;
using System.Collections.Generic;

internal class BankCommandController : CloHidFeatureScript
{
    public BankCommandController(ICommunicationManager commManager) : base(commManager)
    {

    }

    public override List<ushort> UsedMemoryBanks()
    {
        // Uses the same lookup index as the bank that OnNodeRead reads.
        return new List<ushort> { (ushort)ResourceLookup.GetInt(4) };
    }

    protected override void OnNodeRead(NetworkNode node)
    {
        ReadMemoryBank((ushort)ResourceLookup.GetInt(4), (byte)ResourceLookup.GetInt(5), (byte)ResourceLookup.GetInt(0), OnMessageReceived, node);
    }

    protected override void OnMessageReceived(CommunicationMessage message)
    {
        byte value = message.Data[ResourceLookup.GetInt(1)];
        value &= (byte)ResourceLookup.GetInt(2);

        // Reports enabled only when every mask bit is set, so a partly set mask counts as
        // disabled.
        AddEnabledRow(value == ResourceLookup.GetInt(2));
    }

    protected override void ApplyEnabled(bool enabled, NetworkNode node)
    {
        byte[] data = new byte[ResourceLookup.GetInt(2)];

        data[ResourceLookup.GetInt(1)] = (byte)ResourceLookup.GetInt(0);
        // Convert.ToByte stores true as 1 and false as 0.
        data[ResourceLookup.GetInt(0)] = Convert.ToByte(enabled);

        // Reverses the buffer's byte order before it is written.
        Array.Reverse(data);

        WriteCommandEntry((ushort)ResourceLookup.GetInt(6), (byte)ResourceLookup.GetInt(0), data, node, ResourceLookup.GetInt(0) != 0);
    }

    protected override void ApplyReset(bool reset, NetworkNode node)
    {
        byte[] data = new byte[ResourceLookup.GetInt(0)];
        data[ResourceLookup.GetInt(1)] = Convert.ToByte(reset);

        WriteCommandEntry((ushort)ResourceLookup.GetInt(6), (byte)ResourceLookup.GetInt(7), data, node, ResourceLookup.GetInt(0) != 0);
    }
}
