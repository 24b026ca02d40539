/*
 * Checks the schedule rules and the error paths of the CLO plug-ins, one fact per test. Most tests
 * build a model through TestHost, change one value, and then compare Validate, which only sets a
 * status, with ValidateAndCorrect or Clip, which also change values. The script tests queue device
 * actions, call RunQueuedActions, and then read the written bytes or the thrown exception. Each
 * test makes its own TestHost, so no device memory or error list is shared between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caltavex.GraphicalLayout.Networking.CommLayer;
using CommLayer;
using DeviceLayerInterface.FeatureProperties;
using FeatureClo;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Interfaces;
using FeatureGenerics.ViewModel;
using NetworkLayout;
using Xunit;

namespace FeatureCloTests
{
    /// <summary>
    /// The rules, branches and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Gives the working hours of each scene in schedule order, so a whole schedule can be
        /// compared in one assert.
        /// </summary>
        private static int[] Hours(CLOViewModelData model) => model.Schedule.Parameters.Select(s => s.WorkingHours.Value).ToArray();

        /// <summary>
        /// Four scenes from 10 to 40 over 6000 hours, with a step of 1000. The assert in the hours
        /// test shows the starting hours are 0, 2000, 4000 and 6000.
        /// </summary>
        private static CLOViewModel FourScenes()
        {
            CLOViewModel model = TestHost.CloModel();
            model.NewSchedule(4, 10, 40, 6000);
            return model;
        }

        [Fact]
        public void Schedule_FirstSceneNotAtZero_IsAnErrorAndIsMovedToZero()
        {
            CLOViewModel model = FourScenes();
            // Only the first scene is moved. The rule under test is that the schedule must start
            // at hour zero.
            model.Schedule.Parameters[0].WorkingHours.Value = 1000;

            model.Validate();
            Assert.Equal(ParameterStatus.Error, model.Schedule.Parameters[0].WorkingHours.Status);
            Assert.False(model.IsValid);

            model.ValidateAndCorrect();
            Assert.Equal(0, model.Schedule.Parameters[0].WorkingHours.Value);
            Assert.True(model.IsValid);
        }

        [Fact]
        public void Schedule_HoursGoingDown_IsAnErrorAndIsRaisedToThePreviousScene()
        {
            CLOViewModel model = FourScenes();
            // Scene 2 falls from 4000 to 1000, which is below scene 1 at 2000. The correction
            // raises it to 2000 and leaves the other scenes as they were.
            model.Schedule.Parameters[2].WorkingHours.Value = 1000;

            model.Validate();
            Assert.Equal(ParameterStatus.Error, model.Schedule.Status);
            Assert.Contains(Strings.CLOIncorrectWorkingHoursHigher, model.Schedule.StatusMessage);

            model.ValidateAndCorrect();
            Assert.Equal(new[] { 0, 2000, 2000, 6000 }, Hours(model));
        }

        [Fact]
        public void Schedule_EqualHoursWithAnotherDimLevel_IsAnErrorAndTakesThePreviousDimLevel()
        {
            CLOViewModel model = FourScenes();
            // Scene 2 now has the same hours as scene 1 but a different dim level. The correction
            // copies scene 1's level onto scene 2.
            model.Schedule.Parameters[2].WorkingHours.Value = 2000;

            model.Validate();
            Assert.Equal(ParameterStatus.Error, model.Schedule.Status);
            Assert.Contains(Strings.CLOIncorrectWorkingHoursSame, model.Schedule.StatusMessage);

            model.ValidateAndCorrect();
            Assert.Equal(model.Schedule.Parameters[1].DimLevel.Value, model.Schedule.Parameters[2].DimLevel.Value);
            Assert.True(model.IsValid);
        }

        [Fact]
        public void Schedule_MoreThan16Scenes_IsAnErrorAndIsCutTo16()
        {
            CLOViewModel model = TestHost.CloModel();
            model.NewSchedule(16, 0, 100, 15000);
            // A seventeenth scene at 16000 hours is added past the sixteen scenes that NewSchedule
            // made. Cutting the schedule must drop it, so the last scene stays at 15000.
            model.Schedule.Parameters.Add(new CLOScene(1000, 100000, 100) { WorkingHours = { Value = 16000 } });

            model.Validate();
            Assert.False(model.IsValid);

            model.ValidateAndCorrect();
            Assert.Equal(16, model.Schedule.Parameters.Count);
            Assert.Equal(15000, model.Schedule.Parameters.Last().WorkingHours.Value);
            Assert.True(model.IsValid);
        }

        [Fact]
        public void Scene_OffStepHours_WarnOnValidateAndSnapToTheStepOnClip()
        {
            var scene = new CLOScene(1000, 100000, 100);
            // With a step of 1000, 2500 is off the step. Validate only warns and the scene stays
            // valid, while Clip lowers it to 2000 and returns the status to Normal.
            scene.WorkingHours.Value = 2500;

            scene.Validate();
            Assert.Equal(ParameterStatus.Warning, scene.WorkingHours.Status);
            Assert.True(scene.IsValid);

            scene.Clip();
            Assert.Equal(2000, scene.WorkingHours.Value);
            Assert.Equal(ParameterStatus.Normal, scene.Status);
        }

        [Fact]
        public void AddScene_FillsAnEmptySchedule_AddsMidpointsAndAfterTheLast_AndStopsAt16()
        {
            var plugin = new FeatureClo.FeatureClo();
            // A fresh model that was not passed through CloModel, so its schedule starts empty.
            // Adding a scene then gives a single scene at hour 0.
            var model = (CLOViewModel)plugin.GetViewModel(1, plugin.FeatureId, null);
            model.AddScene(0);
            Assert.Equal(0, Assert.Single(model.Schedule.Parameters).WorkingHours.Value);

            model.NewSchedule(3, 10, 30, 4000);
            // Scenes are at 0/10, 2000/20 and 4000/30. Adding after index 0 puts the midpoint,
            // 1000 hours and level 15, between the first two scenes.
            model.AddScene(0);
            Assert.Equal((1000, 15), (model.Schedule.Parameters[1].WorkingHours.Value, model.Schedule.Parameters[1].DimLevel.Value));
            // Index 3 is now the last scene, at 4000/30. The new scene goes after it at 5000 hours
            // and keeps level 30.
            model.AddScene(3);
            Assert.Equal((5000, 30), (model.Schedule.Parameters[4].WorkingHours.Value, model.Schedule.Parameters[4].DimLevel.Value));

            model.NewSchedule(16, 0, 100, 15000);
            // The schedule is already full at 16 scenes, so adding a scene leaves the count
            // unchanged.
            model.AddScene(15);
            Assert.Equal(16, model.Schedule.Parameters.Count);
        }

        [Fact]
        public void LineairSchedule_EndsOnItsStopValues()
        {
            ContainerParameter<CLOScene> schedule = CloUtility.GetLineairSchedule(1000, 100000, 100, 4, 0, 100, 3000);

            // Four scenes from 0 to 100 give steps of 33.3. The inner levels are truncated to 33
            // and 66, not rounded, while the last scene takes the stop value exactly.
            Assert.Equal(new[] { 0, 33, 66, 100 }, schedule.Parameters.Select(s => s.DimLevel.Value));
            Assert.Equal(3000, schedule.Parameters.Last().WorkingHours.Value);
        }

        [Fact]
        public void RemoveDuplicateScenes_DropsOnlyAdjacentRepeats()
        {
            CLOScene Scene(int hours, int level) => new CLOScene(1000, 100000, 100) { WorkingHours = { Value = hours }, DimLevel = { Value = level } };
            var schedule = new ContainerParameter<CLOScene>("schedule", "");
            // The last scene repeats the first but does not follow it directly, so it is kept.
            // Only the second scene goes.
            schedule.Parameters.AddRange(new[] { Scene(0, 10), Scene(0, 10), Scene(1000, 20), Scene(0, 10) });
            Assert.Equal(new[] { 0, 1000, 0 }, CloUtility.RemoveDuplicateScenes(schedule).Parameters.Select(s => s.WorkingHours.Value));

            var scenes = new List<CloScene> { new CloScene(10, 5), new CloScene(10, 5), new CloScene(10, 6), new CloScene(11, 6) };
            // Only the repeated (10, 5) collapses. (10, 6) is kept because its level differs, even
            // though its time is the same.
            Assert.Equal(new[] { (10, 5), (10, 6), (11, 6) }, CloUtility.RemoveDuplicateScenes(scenes).Select(s => (s.Time, s.DimLevel)));
        }

        [Fact]
        public void WriteValues_RefusesNullEmptyAndOver16_AndPadsWithTheLastScene()
        {
            var host = new TestHost();
            var script = (CloScript)new FeatureClo.FeatureClo().GetScript(CloConstant.CloScriptName, host.Device);

            // Null, empty and seventeen-scene lists are each refused before anything is queued.
            // The empty case has its own message.
            Assert.Throws<ArgumentNullException>(() => script.WriteValues(null, host.Node));
            Assert.Equal(Strings.CloNotEnoughScenes, Assert.Throws<ArgumentException>(() => script.WriteValues(new List<CloScene>(), host.Node)).Message);
            Assert.Throws<ArgumentException>(() => script.WriteValues(Enumerable.Range(0, 17).Select(i => new CloScene(i, 1)).ToList(), host.Node));

            // After the adjacent repeat is dropped, two scenes remain. The bank receives 16
            // two-byte pairs, time then level, and the last scene fills every pair after the real
            // ones.
            script.WriteValues(new List<CloScene> { new CloScene(0, 10), new CloScene(0, 10), new CloScene(5, 20) }, host.Node);
            // Writes are only queued until this call, so the bank is read after it.
            script.RunQueuedActions();
            byte[] written = host.Bank(52078, 4, 32);
            Assert.Equal(new byte[] { 0, 10, 5, 20, 5, 20 }, written.Take(6));
            Assert.Equal(new byte[] { 5, 20 }, written.Skip(30));
        }

        /// <summary>
        /// A device whose replies are one byte short.
        /// </summary>
        private sealed class ShortReplyDevice : ICommunicationManager
        {
            /// <summary>
            /// Replies with one byte fewer than asked for, so the 32-byte schedule read gets back
            /// 31 bytes. Writes are ignored.
            /// </summary>
            public byte[] ReadMemoryBank(NetworkNode node, ushort memoryBank, byte address, byte length) => new byte[length - 1];
            public void WriteMemoryBank(NetworkNode node, ushort memoryBank, byte address, byte[] data) { }
            public void WriteCommandEntry(NetworkNode node, ushort command, byte entry, byte[] data, bool waitForAcknowledge) { }
        }

        [Fact]
        public void ReadValues_RefusesAReplyThatIsNot32Bytes()
        {
            var host = new TestHost();
            var handler = host.Join(new FeatureClo.FeatureClo(), TestHost.CloModel(), CloConstant.CloScriptName, new ShortReplyDevice());

            handler.ReadConfiguration();

            // The read only runs when the queue runs, so the length check throws here and not from
            // ReadConfiguration. The test asserts the exact message text that the script gives.
            var refused = Assert.Throws<InvalidOperationException>(() => handler.Script.RunQueuedActions());
            Assert.Equal("Schedule may not exceed maximum working hours.", refused.Message);
        }

        [Fact]
        public void HidEnabled_NeedsEveryBitOfTheMask_AndIsSentInReversedByteOrder()
        {
            var host = new TestHost();
            var plugin = new FeatureCloHid();
            var model = (CloHidViewModel)plugin.GetViewModel(1, plugin.FeatureId, null);
            var handler = host.Join(plugin, model, CloConstant.CloHidScriptName);
            int mask = ResourceLookup.GetInt(2);
            ushort bank = handler.Script.UsedMemoryBanks()[0];

            // mask & (mask - 1) clears the lowest set bit of the mask. Every byte then holds some
            // mask bits but not all of them, and this must read as disabled.
            host.Device.WriteMemoryBank(host.Node, bank, 0, Enumerable.Repeat((byte)(mask & (mask - 1)), 255).ToArray());
            handler.ReadEnabled();
            handler.Script.RunQueuedActions();
            Assert.False(handler.TempModel.FeatureEnabled);

            // With the stand-in's placeholder resources the enable write is {enabled, 2, 0}.
            model.FeatureEnabled = true;
            handler.WriteEnabled();
            handler.Script.RunQueuedActions();
            // Exactly one command entry is sent, and the comparison is with its payload.
            Assert.Equal(new byte[] { 1, 2, 0 }, host.Device.CommandEntries.Single().Data);
        }

        [Fact]
        public void LiteSetSchedule_PassesTheLinearSchedule_FailsAnyOther_AndAnEmptyOne()
        {
            var plugin = new FeatureCloLite();
            var source = (CloLiteViewModel)plugin.GetViewModel(1, plugin.FeatureId, null);
            // A schedule made from these two values must be read back to the same values by
            // SetSchedule.
            source.MaximumWorkingHours.Value = 50000;
            source.InitialPowerLevel.Value = 70;
            var model = (CloLiteViewModel)plugin.GetViewModel(1, plugin.FeatureId, null);

            model.SetSchedule(source.GenerateSchedule());
            Assert.Equal((50000, 70, ParameterStatus.Okay), (model.MaximumWorkingHours.Value, model.InitialPowerLevel.Value, model.InitialPowerLevel.Status));

            ContainerParameter<CLOScene> changed = source.GenerateSchedule();
            // Changing one level by 1 at scene 5 is enough for the schedule to stop matching the
            // linear shape. The error shows on both parameters.
            changed.Parameters[5].DimLevel.Value -= 1;
            model.SetSchedule(changed);
            Assert.Equal(ParameterStatus.Error, model.MaximumWorkingHours.Status);
            Assert.Equal(Strings.CLOLiteIncorrectSchedule, model.InitialPowerLevel.StatusMessage);

            // An empty schedule sets both values to zero and leaves the model invalid rather than
            // throwing.
            model.SetSchedule(new ContainerParameter<CLOScene>("empty", ""));
            Assert.Equal((0, 0), (model.MaximumWorkingHours.Value, model.InitialPowerLevel.Value));
            Assert.False(model.IsValid);
        }

        /// <summary>
        /// Pairs each plug-in with the script name it is joined under in the theory below.
        /// </summary>
        public static IEnumerable<object[]> Plugins()
        {
            yield return new object[] { new FeatureClo.FeatureClo(), CloConstant.CloScriptName };
            yield return new object[] { new FeatureCloLite(), CloConstant.CloToFlashGroupScriptName };
            yield return new object[] { new FeatureCloHid(), CloConstant.CloHidScriptName };
        }

        [Theory]
        [MemberData(nameof(Plugins))]
        public void DataHandler_InvalidModelSavesNoItems_AndIncompleteDataLoadsNothing(IFeaturePlugin plugin, string scriptId)
        {
            var host = new TestHost();
            FeatureViewModel model = plugin.GetViewModel(1, plugin.FeatureId, null);
            var file = (IFileDataHandler)host.Join(plugin, model, scriptId);
            FeatureData data = file.GetFeatureData(true);

            // Without the "Enabled" item, loading returns null and raises exactly one error.
            data.ItemData.Remove("Enabled");
            Assert.Null(file.SetFeatureData(data, true, true));
            Assert.Single(host.Errors);

            // A single parameter in error is enough for saving to produce no items. The second
            // error header names the feature.
            model.Parameters.Values.First().Status = ParameterStatus.Error;
            Assert.Empty(file.GetFeatureData(true).ItemData);
            Assert.Equal(2, host.Errors.Count);
            Assert.Contains(plugin.FeatureId, host.Errors[1]);
        }

        [Fact]
        public void PropertyMapper_RefusesAZeroStepBeforeStoringIt_AndAModelOfAnotherType()
        {
            var plugin = new FeatureClo.FeatureClo();
            CLOViewModel model = TestHost.CloModel(step: 500);

            // The zero step must throw before it is stored, so the earlier step of 500 stays in
            // place.
            Assert.Throws<InvalidOperationException>(() => plugin.InitializeViewModel(new PropertiesClo { BurninHoursClipInterval = 0 }, model));
            Assert.Equal(500, model.StepValue);

            FeatureViewModel lite = new FeatureCloLite().GetViewModel(1, "CloLite", null);
            // A Lite model passed to the full plug-in's mapper fails on the cast.
            Assert.Throws<InvalidCastException>(() => plugin.InitializeViewModel(new PropertiesClo(), lite));
        }
    }
}
