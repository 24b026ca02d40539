using System.Data;
using System.Linq;
using DeviceLayerInterface.FeatureProperties;
using FeatureClo;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Interfaces;
using FeatureGenerics.ViewModel;
using Xunit;

namespace FeatureCloTests
{
    /// <summary>
    /// One test a job of ../shared/JOBS.md, through the plug-ins as the host joins them.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void Clo_CreateAndInitialise_TakesTheDeviceLimitsAndAValidDefaultSchedule()
        {
            var plugin = new FeatureClo.FeatureClo();
            var model = Assert.IsType<CLOViewModel>(plugin.GetViewModel(1, plugin.FeatureId, null));

            // Device limits of 2000 hours and 80 percent are expected to reappear as StepValue and
            // MaxDimLevel.
            plugin.InitializeViewModel(new PropertiesClo { BurninHoursClipInterval = 2000, MaxPowerLevel = 80 }, model);

            Assert.Equal(2000, model.StepValue);
            Assert.Equal(80, model.MaxDimLevel);
            Assert.Equal(14, model.Schedule.Parameters.Count);
            // Every default scene must sit on the step grid; with a step of 2000, hours such as
            // 2000, 4000 or 6000 pass and 3000 fails.
            Assert.All(model.Schedule.Parameters, scene => Assert.Equal(0, scene.WorkingHours.Value % 2000));
            Assert.True(model.IsValid);
        }

        [Fact]
        public void Clo_EditSchedule_NewAndDefaultScheduleAreValidated()
        {
            CLOViewModel model = TestHost.CloModel();

            // Five scenes ending at 4000 hours are expected 4000 / 4 = 1000 hours apart, starting
            // at 0, and the last one gets the dim level 90.
            model.NewSchedule(5, 10, 90, 4000);
            Assert.Equal(new[] { 0, 1000, 2000, 3000, 4000 }, model.Schedule.Parameters.Select(s => s.WorkingHours.Value));
            Assert.Equal(90, model.Schedule.Parameters.Last().DimLevel.Value);

            // DefaultSchedule replaces the five-scene schedule with the 14-scene default, which
            // must also validate.
            model.DefaultSchedule();
            Assert.Equal(14, model.Schedule.Parameters.Count);
            Assert.True(model.IsValid);
        }

        [Fact]
        public void Clo_SaveAndLoad_StoresHoursInStepsAndLoadsAnEqualModel()
        {
            var host = new TestHost();
            CLOViewModel model = TestHost.CloModel();
            model.FeatureEnabled = true;
            var file = (IFileDataHandler)host.Join(new FeatureClo.FeatureClo(), model, CloConstant.CloScriptName);

            FeatureData data = file.GetFeatureData(true);

            // Assert.Equal compares the keys as a sequence, so Enabled must come before Values.
            Assert.Equal(new[] { "Enabled", "Values" }, data.ItemData.Keys);
            DataTable values = data.ItemData["Values"].FeatureData;
            // The saved table holds hours in units of 1000, so 4000 hours is stored as 4; the
            // (int) cast requires the column to hold Int32 values.
            Assert.Equal(model.Schedule.Parameters.Select(s => s.WorkingHours.Value / 1000), values.Rows.Cast<DataRow>().Select(r => (int)r["WorkingHours"]));
            Assert.True(file.SetFeatureData(data, true, true).EqualsWithParams(model, true, true));
            model.FeatureEnabled = false;
            model.Schedule.Parameters[1].DimLevel.Value += 1;
            // With both loads refused, the loaded model must equal the model as now edited, so
            // neither the enabled state nor the schedule is taken from the saved data.
            Assert.True(file.SetFeatureData(data, false, false).EqualsWithParams(model, true, true));
        }

        /// <summary>
        /// Each script writes to its own memory bank; the flash group script places the enabled
        /// byte and the scenes one address later.
        /// </summary>
        [Theory]
        [InlineData(CloConstant.CloScriptName, 52078, 3, 4)]
        [InlineData(CloConstant.CloToFlashGroupScriptName, 25604, 4, 5)]
        public void Clo_Write_SendsTheEnabledByteAnd16Scenes(string scriptId, ushort bank, byte enabledAddress, byte valuesAddress)
        {
            var host = new TestHost();
            CLOViewModel model = TestHost.CloModel();
            model.FeatureEnabled = true;

            TestHost.WriteAll(host.Join(new FeatureClo.FeatureClo(), model, scriptId));

            Assert.Equal(new byte[] { 1 }, host.Bank(bank, enabledAddress, 1));
            // 32 bytes are 16 scene slots of two bytes each: hours in units of 1000, then the dim
            // level.
            byte[] scenes = host.Bank(bank, valuesAddress, 32);
            CLOScene last = model.Schedule.Parameters.Last();
            Assert.Equal(new byte[] { 0, 0 }, scenes.Take(2));
            // Bytes 26 and 27 are the 14th slot, which must hold the model's last scene, so the
            // model written has 14 scenes.
            Assert.Equal(new[] { (byte)(last.WorkingHours.Value / 1000), (byte)last.DimLevel.Value }, scenes.Skip(26).Take(2));
            // The 16th slot, bytes 30 and 31, must repeat the last scene although the model has
            // fewer than 16.
            Assert.Equal(scenes.Skip(26).Take(2), scenes.Skip(30).Take(2));
        }

        [Fact]
        public void Clo_ReadBack_BringsTheDeviceStateIntoTempModelAndCompares()
        {
            var host = new TestHost();
            CLOViewModel model = TestHost.CloModel();
            model.FeatureEnabled = true;
            var handler = host.Join(new FeatureClo.FeatureClo(), model, CloConstant.CloScriptName);
            TestHost.WriteAll(handler);

            TestHost.ReadAll(handler);

            Assert.True(handler.TempModel.FeatureEnabled);
            Assert.True(model.EqualsViewModelFromDevice(handler.TempModel, true, true));
            model.Schedule.Parameters[1].DimLevel.Value += 1;
            // A single changed dim level makes the comparison fail, so the device comparison looks
            // at scene values, not only the enabled state.
            Assert.False(model.EqualsViewModelFromDevice(handler.TempModel, true, true));
        }

        [Fact]
        public void CloLite_CreateEditAndCheck_GeneratesTheLinearScheduleAndPassesIt()
        {
            var plugin = new FeatureCloLite();
            var model = Assert.IsType<CloLiteViewModel>(plugin.GetViewModel(1, plugin.FeatureId, null));
            // A fresh Lite model starts at 64000 hours and 80 percent before any device properties
            // are applied.
            Assert.Equal(64000, model.MaximumWorkingHours.Value);
            Assert.Equal(80, model.InitialPowerLevel.Value);

            ContainerParameter<CLOScene> schedule = model.GenerateSchedule();

            Assert.Equal(16, schedule.Parameters.Count);
            Assert.Equal((0, 80), (schedule.Parameters[0].WorkingHours.Value, schedule.Parameters[0].DimLevel.Value));
            // The generated schedule runs from (0 hours, 80 percent) to (64000 hours, 100 percent)
            // over 16 scenes.
            Assert.Equal((64000, 100), (schedule.Parameters[15].WorkingHours.Value, schedule.Parameters[15].DimLevel.Value));
            model.SetSchedule(schedule);
            // Reading a schedule back sets MaximumWorkingHours to the status Okay, not Normal.
            Assert.Equal(ParameterStatus.Okay, model.MaximumWorkingHours.Status);
        }

        [Fact]
        public void CloLite_SaveAndLoad_RoundTripsTheTwoValuesAndTheEnabledState()
        {
            var host = new TestHost();
            var plugin = new FeatureCloLite();
            var model = (CloLiteViewModel)plugin.GetViewModel(1, plugin.FeatureId, null);
            model.MaximumWorkingHours.Value = 30000;
            model.InitialPowerLevel.Value = 55;
            model.FeatureEnabled = true;
            var file = (IFileDataHandler)host.Join(plugin, model, CloConstant.CloToFlashGroupScriptName);

            FeatureData data = file.GetFeatureData(true);
            var loaded = (CloLiteViewModelData)file.SetFeatureData(data, true, true);

            Assert.Equal(new[] { "Enabled", "Values" }, data.ItemData.Keys);
            Assert.Equal((30000, 55, true), (loaded.MaximumWorkingHours.Value, loaded.InitialPowerLevel.Value, loaded.FeatureEnabled));
            model.InitialPowerLevel.Value = 60;
            model.FeatureEnabled = false;
            loaded = (CloLiteViewModelData)file.SetFeatureData(data, false, false);
            // Loading with both flags false keeps the model's current 60 and disabled state; 30000
            // is unchanged because the model still holds it.
            Assert.Equal((30000, 60, false), (loaded.MaximumWorkingHours.Value, loaded.InitialPowerLevel.Value, loaded.FeatureEnabled));
        }

        [Fact]
        public void CloLite_WriteAndRead_ReadsTheGeneratedScheduleBackIntoTempModel()
        {
            var host = new TestHost();
            var plugin = new FeatureCloLite();
            var model = (CloLiteViewModel)plugin.GetViewModel(1, plugin.FeatureId, null);
            model.MaximumWorkingHours.Value = 40000;
            model.InitialPowerLevel.Value = 60;
            var handler = host.Join(plugin, model, CloConstant.CloToFlashGroupScriptName);

            TestHost.WriteAll(handler);
            TestHost.ReadAll(handler);

            var read = (CloLiteViewModelData)handler.TempModel;
            Assert.Equal((40000, 60), (read.MaximumWorkingHours.Value, read.InitialPowerLevel.Value));
            // A read-back InitialPowerLevel is expected to carry the status Okay.
            Assert.Equal(ParameterStatus.Okay, read.InitialPowerLevel.Status);
            Assert.True(model.EqualsViewModelFromDevice(read, true, true));
        }

        [Fact]
        public void CloHid_CreateSaveAndLoad_KeepsOnlyTheEnabledState()
        {
            var host = new TestHost();
            var plugin = new FeatureCloHid();
            var model = Assert.IsType<CloHidViewModel>(plugin.GetViewModel(1, plugin.FeatureId, null));
            Assert.False(model.Reset.Value);
            model.FeatureEnabled = true;
            model.Reset.Value = true;
            var file = (IFileDataHandler)host.Join(plugin, model, CloConstant.CloHidScriptName);

            FeatureData data = file.GetFeatureData(true);
            model.FeatureEnabled = false;
            model.Reset.Value = false;
            var loaded = (CloHidViewModelData)file.SetFeatureData(data, true, true);

            // Reset is not among the saved items, only the enabled state is.
            Assert.Equal(new[] { "Enabled" }, data.ItemData.Keys);
            Assert.True(loaded.FeatureEnabled);
            Assert.False(loaded.Reset.Value);
            // With enabled loading refused, the current model's false wins over the saved true.
            Assert.False(file.SetFeatureData(data, false, true).FeatureEnabled);
        }

        [Fact]
        public void CloHid_WriteAndRead_SendsCommandEntriesAndReadsTheStateBank()
        {
            var host = new TestHost();
            var plugin = new FeatureCloHid();
            var model = (CloHidViewModel)plugin.GetViewModel(1, plugin.FeatureId, null);
            model.FeatureEnabled = true;
            var handler = host.Join(plugin, model, CloConstant.CloHidScriptName);

            TestHost.WriteAll(handler);
            // A write with Reset false sends one command entry; with Reset true the next write
            // sends two, with different entry numbers.
            Assert.Single(host.Device.CommandEntries);
            model.Reset.Value = true;
            TestHost.WriteAll(handler);
            Assert.Equal(3, host.Device.CommandEntries.Count);
            Assert.NotEqual(host.Device.CommandEntries[1].Entry, host.Device.CommandEntries[2].Entry);

            ushort bank = Assert.Single(handler.Script.UsedMemoryBanks());
            host.Device.WriteMemoryBank(host.Node, bank, 0, Enumerable.Repeat((byte)0xFF, 255).ToArray());
            ((CloHidViewModelData)handler.TempModel).Reset.Value = true;
            TestHost.ReadAll(handler);

            Assert.True(handler.TempModel.FeatureEnabled);
            // The read clears the Reset that was set on TempModel beforehand, even with every bit
            // of the bank set.
            Assert.False(((CloHidViewModelData)handler.TempModel).Reset.Value);
        }

        [Theory]
        [InlineData(0, "Clo", new[] { CloConstant.CloScriptName, CloConstant.CloToFlashGroupScriptName })]
        [InlineData(1, "CloLite", new[] { CloConstant.CloToFlashGroupScriptName })]
        [InlineData(2, "CloHid", new[] { CloConstant.CloHidScriptName })]
        public void PluginLookup_ServesAScriptForEachOfItsIdsAndNullForAnyOther(int index, string featureId, string[] scriptIds)
        {
            // InlineData can only carry constants, so the plug-in is picked from this array by
            // index.
            IFeaturePlugin plugin = new IFeaturePlugin[] { new FeatureClo.FeatureClo(), new FeatureCloLite(), new FeatureCloHid() }[index];
            var host = new TestHost();

            Assert.Equal(featureId, plugin.FeatureId);
            string[] all = { CloConstant.CloScriptName, CloConstant.CloToFlashGroupScriptName, CloConstant.CloHidScriptName, "Other" };
            foreach (string id in all)
            {
                // A script must be served exactly for the plug-in's listed ids; any other id,
                // "Other" included, must give null.
                Assert.Equal(scriptIds.Contains(id), plugin.GetScript(id, host.Device) != null);
            }
        }
    }
}
