/*
 * Maps the CloScript operations onto memory bank 25604, which holds a one-byte enabled flag at
 * address 4 and sixteen two-byte scenes. Each Read method requests a byte range and names the
 * matching Handle method as its callback. That handler decodes the reply and passes the result to
 * StoreEnabledData or StoreValuesData. Each Write method encodes its values and places the write
 * between a lock and an unlock of the same bank.
 */
using System;
using System.Collections.Generic;
using CommLayer;
using NetworkLayout;
using CommLayerInterface;
using FeatureClo;

internal class CloLiteScript : CloScript
{
    private const int NUMBER_OF_SCENES = 16;
    private const ushort FEATURE_MB = 25604;
    private const byte ENABLED_ADDR = 4;
    /// <summary>
    /// Scene values start right after the one-byte flag at address 4, so the 32 scene bytes span
    /// addresses 5 to 36.
    /// </summary>
    private const byte VALUES_ADDR = 5;

    public CloLiteScript(ICommunicationManager commManager)
        : base(commManager)
    {
    }

    public override List<ushort> UsedMemoryBanks()
    {
        return new List<ushort> { FEATURE_MB };
    }

    protected override void ReadEnabledData(NetworkNode node)
    {
        ReadMemoryBank(FEATURE_MB, ENABLED_ADDR, 1, this.HandleEnabledData, node);
    }

    protected override void ReadValuesData(NetworkNode node)
    {
        ReadMemoryBank(FEATURE_MB, VALUES_ADDR, NUMBER_OF_SCENES * 2, this.HandleValuesData, node);
    }

    protected override void WriteEnabledData(bool enabled, NetworkNode node)
    {
        byte[] data = new byte[1];
        data[0] = (byte)(enabled ? 1 : 0);

        LockMemoryBank(FEATURE_MB, node);
        WriteMemoryBank(FEATURE_MB, ENABLED_ADDR, data, node);
        UnlockMemoryBank(FEATURE_MB, node);
    }

    protected override void WriteValuesData(List<CloScene> scenes, NetworkNode node)
    {
        // The buffer is always 32 bytes, so with 3 scenes only bytes 0 to 5 are filled and the
        // remaining pairs are written as zero.
        byte[] data = new byte[NUMBER_OF_SCENES * 2];
        int index = 0;

        foreach (CloScene scene in scenes)
        {

            if (scene.Time < 0)
            {
                throw new ArgumentException(string.Format(FeatureGenerics.FeatureGenericStrings.Script_FeatureValueNotWithinRange, "Scene time", "0 - 255"));
            }
            
            // As in CloScript2, dim levels run from 0 to 100 and time starts at 0.
            if (scene.DimLevel > 100 || scene.DimLevel < 0)
            {
                throw new ArgumentException(String.Format(FeatureGenerics.FeatureGenericStrings.Script_FeatureValueNotWithinRange, "Dimlevel", "0 - 100"));
            }

            // Only negative times are rejected above, so a time above 255 makes Convert.ToByte
            // throw OverflowException here.
            data[index] = Convert.ToByte(scene.Time);
            data[index + 1] = Convert.ToByte(scene.DimLevel);
            index += 2;
        }

        LockMemoryBank(FEATURE_MB, node);
        WriteMemoryBank(FEATURE_MB, VALUES_ADDR, data, node);
        UnlockMemoryBank(FEATURE_MB, node);
    }

    protected override void HandleEnabledData(CommunicationMessage message)
    {
        byte enabled = message.Data[0];

        // Only a stored byte of exactly 1 reads as enabled, while 0, 2 or any other value gives
        // false.
        this.StoreEnabledData(enabled == 1);
    }

    protected override void HandleValuesData(CommunicationMessage message)
    {
        // schedule is ok if we received 32 bytes, one scene has 2 bytes.
        int dataLength = message.Data.Length;

        // Rejecting any other length also guarantees an even byte count, so Data[i + 1] in the
        // loop below stays in range.
        if (dataLength != NUMBER_OF_SCENES * 2)
        {
            throw new InvalidOperationException(Strings.CloScheduleIncomplete);
        }

        var scenes = new List<CloScene>();
        int i = 0;

        while (i < message.Data.Length)
        {
            scenes.Add(new CloScene(message.Data[i], message.Data[i + 1]));
            i += 2;
        }

        this.StoreValuesData(scenes);
    }
}
