// The example start: does the host's part for the three Clo plug-ins, against the stand-in
// device in stubs/. Each plug-in is edited, written, read back, compared, saved and loaded once.
using System;
using Caltavex.GraphicalLayout.Networking.CommLayer;
using DeviceLayerInterface.FeatureProperties;
using FeatureClo;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Interfaces;
using FeatureGenerics.ViewModel;
using NetworkLayout;

internal static class Program
{
    /// <summary>
    /// One manager holds the memory banks of every node and records each command entry, so all four
    /// runs below write into the same banks and Device.CommandEntries collects the entries of all
    /// of them.
    /// </summary>
    private static readonly CommunicationManager Device = new CommunicationManager();
    /// <summary>
    /// The same node is used as read and write node of every handler, so a read brings back what
    /// the write before it stored.
    /// </summary>
    private static readonly NetworkNode Node = new NetworkNode();

    private static int Main()
    {
        var clo = new FeatureClo.FeatureClo();
        // The cast throws InvalidCastException if the plug-in returns a model of another type.
        var cloModel = (CLOViewModel)clo.GetViewModel(1, clo.FeatureId, null);
        clo.InitializeViewModel(new PropertiesClo { BurninHoursClipInterval = 1000, MaxPowerLevel = 100 }, cloModel);
        cloModel.AddScene(cloModel.Schedule.Parameters.Count - 1);
        cloModel.FeatureEnabled = true;
        Console.WriteLine($"{clo.FeatureId}: schedule of {cloModel.Schedule.Parameters.Count} scenes, valid: {cloModel.IsValid}");
        bool ok = Run(clo, cloModel, CloConstant.CloScriptName);
        // The same Clo model goes through both Clo scripts; &= still calls Run after a failure, so
        // every run is printed even once ok is false.
        ok &= Run(clo, cloModel, CloConstant.CloToFlashGroupScriptName);

        var lite = new FeatureCloLite();
        var liteModel = (CloLiteViewModel)lite.GetViewModel(1, lite.FeatureId, null);
        // Lite and HID are initialised without device properties.
        lite.InitializeViewModel(null, liteModel);
        liteModel.MaximumWorkingHours.Value = 50000;
        liteModel.InitialPowerLevel.Value = 70;
        liteModel.FeatureEnabled = true;
        Console.WriteLine($"{lite.FeatureId}: generated schedule of {liteModel.GenerateSchedule().Parameters.Count} scenes");
        ok &= Run(lite, liteModel, CloConstant.CloToFlashGroupScriptName);

        var hid = new FeatureCloHid();
        var hidModel = (CloHidViewModel)hid.GetViewModel(1, hid.FeatureId, null);
        hid.InitializeViewModel(null, hidModel);
        hidModel.Reset.Value = true;
        Console.WriteLine($"{hid.FeatureId}: enabled: {hidModel.FeatureEnabled}, reset: {hidModel.Reset.Value}");
        ok &= Run(hid, hidModel, CloConstant.CloHidScriptName);
        // Lists every command entry recorded over all runs, in the order sent.
        foreach (CommandEntry entry in Device.CommandEntries)
        {
            // BitConverter.ToString gives hyphen-separated hex pairs, such as 01-00.
            Console.WriteLine($"  command {entry.Command} entry {entry.Entry} sent: {BitConverter.ToString(entry.Data)}");
        }
        // Exit code 0 only when all four runs returned true.
        return ok ? 0 : 1;
    }

    /// <summary>
    /// Joins the plug-in's handler to a script and the shared node, writes, reads back into
    /// TempModel and compares, then saves and loads; true only when both comparisons match, false
    /// at once when the write throws ArgumentException.
    /// </summary>
    private static bool Run(IFeaturePlugin plugin, FeatureViewModel model, string scriptId)
    {
        FeatureDataHandlerBase handler = plugin.GetDataHandler(model, null);
        // Subscribed before any write or read, so errors raised during them are printed.
        handler.ErrorMessage += (header, message) => Console.WriteLine($"  error: {header} {message}");
        // Setting Script subscribes the handler to the script's FeatureDataReceived, so it must
        // happen before the queued reads run.
        handler.Script = plugin.GetScript(scriptId, Device);
        handler.ReadNode = Node;
        handler.WriteNode = Node;
        Console.WriteLine($"  through {scriptId} (memory banks: {string.Join(", ", handler.Script.UsedMemoryBanks())})");
        try
        {
            handler.WriteEnabled();
            handler.WriteConfiguration();
            // The handler calls only queue their actions; nothing reaches Device until the queue
            // runs, in the order queued.
            handler.Script.RunQueuedActions();
            Console.WriteLine("  written");
        }
        catch (ArgumentException e)
        {
            // Only an ArgumentException counts as a refused write; any other exception ends the
            // program.
            Console.WriteLine($"  write refused: {e.Message}");
            return false;
        }
        handler.ReadEnabled();
        handler.ReadConfiguration();
        // After each queued read the script raises FeatureDataReceived, which lets the handler
        // fill TempModel before the comparison below.
        handler.Script.RunQueuedActions();
        bool equal = model.EqualsViewModelFromDevice(handler.TempModel, true, true);
        Console.WriteLine($"  read back: enabled: {handler.TempModel.FeatureEnabled}, valid: {handler.TempModel.IsValid}, equal to the model: {equal}");

        // The cast throws InvalidCastException if the handler does not implement IFileDataHandler.
        var file = (IFileDataHandler)handler;
        FeatureData data = file.GetFeatureData(true);
        // Both flags true take the enabled state and the configuration from the saved data.
        FeatureViewModel loaded = file.SetFeatureData(data, true, true);
        // A null result from loading counts as unequal.
        bool loadedEqual = loaded != null && model.EqualsViewModelFromDevice(loaded, true, true);
        Console.WriteLine($"  saved items: {string.Join(", ", data.ItemData.Keys)}; loaded, equal to the model: {loadedEqual}");
        return equal && loadedEqual;
    }
}
