/*
 * Uses the same byte layout as CloLiteScript but in memory bank 52078, with the enabled flag at
 * address 3 and the 32 scene bytes from address 4. Reads name a Handle method as the callback,
 * which decodes the reply and calls StoreEnabledData or StoreValuesData. Writes encode the values
 * and wrap each WriteMemoryBank between LockMemoryBank and UnlockMemoryBank on the same bank.
 */
using System;
using System.Collections.Generic;
using CommLayer;
using NetworkLayout;
using CommLayerInterface;
using FeatureClo;

internal class CloScript2 : CloScript
{
    private const int NUMBER_OF_SCENES = 16;
    private const ushort FEATURE_MB = 52078;
    private const byte ENABLED_ADDR = 3;
    private const byte VALUES_ADDR = 4;

    public CloScript2(ICommunicationManager commManager)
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
        // Requests 32 bytes, which HandleValuesData must receive in full or it throws.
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
        // Sixteen pairs are always written and scenes not supplied leave their two bytes as zero,
        // so a list of 2 scenes writes 4 set bytes and 28 zero bytes.
        byte[] data = new byte[NUMBER_OF_SCENES * 2];
        int index = 0;

        foreach (CloScene scene in scenes)
        {

            // Each scene is stored as one byte for time and one for dim level. A time of 0, where
            // every schedule starts, is accepted.
            if (scene.Time < 0)
            {
                throw new ArgumentException(string.Format(FeatureGenerics.FeatureGenericStrings.Script_FeatureValueNotWithinRange, "Scene time", "0 - 255"));
            }
            
            if (scene.DimLevel > 100 || scene.DimLevel < 0)
            {
                throw new ArgumentException(String.Format(FeatureGenerics.FeatureGenericStrings.Script_FeatureValueNotWithinRange, "Dimlevel", "0 - 100"));
            }

            // Only negative times are rejected above, so Convert.ToByte throws OverflowException
            // for a time above 255.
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

        // Any byte other than 1, such as 0 or 255, reads as disabled.
        this.StoreEnabledData(enabled == 1);
    }

    protected override void HandleValuesData(CommunicationMessage message)
    {
        // schedule is ok if we received 32 bytes, one scene has 2 bytes.
        int dataLength = message.Data.Length;

        if (dataLength != NUMBER_OF_SCENES * 2)
        {
            throw new InvalidOperationException(Strings.CloScheduleIncomplete);
        }

        var scenes = new List<CloScene>();
        int i = 0;

        // The length check above fixes the reply at 32 bytes, so this loop runs 16 times over
        // offsets 0, 2, ..., 30 and never reads past the end.
        while (i < message.Data.Length)
        {
            scenes.Add(new CloScene(message.Data[i], message.Data[i + 1]));
            i += 2;
        }

        this.StoreValuesData(scenes);
    }
}
