/*
 * Holds a CLO dimming schedule of up to 16 scenes plus three limits (step value, maximum burning
 * hours, maximum dim level), which scene construction and schedule generation take as inputs. The
 * schedule lives in the base Parameters dictionary under ParameterKeys.ScheduleKey, so
 * InitializeParameterDictionary must run before Schedule is read. Editing methods replace or
 * insert scenes and then call ValidateAndCorrect. Cloning goes through a private copy constructor,
 * and the equality overrides compare the three limits and, for device comparison, a schedule with
 * duplicate scenes removed.
 */
using System.Linq;
using DeviceLayerInterface;
using FeatureGenerics.ViewModel;

namespace FeatureClo
{
    public class CLOViewModelData : FeatureViewModel
    {
        private const int MAX_NR_OF_SCENES = 16;

        public CLOViewModelData(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
            : base(featureId, readableName, featureVersion, featureIdExtension)
        {
            _enabled = false;
            // Starting limits come from ResourceLookup; the device mapper may later overwrite
            // StepValue and MaxDimLevel.
            StepValue = ResourceLookup.GetInt(10);
            MaxBurningHours = ResourceLookup.GetInt(8);
            MaxDimLevel = ResourceLookup.GetInt(9);

            ValidateModelDelegate = ValidationCallbacks.ValidateModel;
            CorrectModelDelegate = ValidationCallbacks.CorrectModel;

            InitializeParameterDictionary();
        }
        /// <summary>
        /// Copy constructor used by Clone: it sets the limits and validation delegates, builds a
        /// fresh parameter dictionary, then lets base.Copy bring over the source's values.
        /// </summary>
        private CLOViewModelData(CLOViewModelData model)
            : base(model.FeatureId, model.ReadableName, model.FeatureVersion, model.FeatureIdExtension)
        {
            StepValue = model.StepValue;
            MaxBurningHours = model.MaxBurningHours;
            MaxDimLevel = model.MaxDimLevel;

            ValidateModelDelegate = ValidationCallbacks.ValidateModel;
            CorrectModelDelegate = ValidationCallbacks.CorrectModel;

            InitializeParameterDictionary();
            base.Copy(model);
        }
        public int StepValue { get; set; }
        public int MaxBurningHours { get; set; }
        public int MaxDimLevel { get; set; }

        public ContainerParameter<CLOScene> Schedule
        {
            get { return (ContainerParameter<CLOScene>)Parameters[ParameterKeys.ScheduleKey]; }
        }
        public CloScheduleGraphLine ScheduleGraphLine
        {
            // Feature version 1 draws the plain Clo graph line; every other version draws
            // DownhillClo.
            get { return FeatureVersion == 1 ? CloScheduleGraphLine.Clo : CloScheduleGraphLine.DownhillClo; }
        }                                                                  
        public int MaxNumberOfScenes { get { return MAX_NR_OF_SCENES; } }   //= 16

        public override object Clone()
        {
            return new CLOViewModelData(this);
        }

        public void AddScene(int selectedScene)
        {
            // At 16 scenes the call does nothing.
            if (Schedule.Parameters.Count < MAX_NR_OF_SCENES)
            {
                // An empty schedule is replaced by a one-scene linear schedule and the method
                // returns early, skipping ValidateAndCorrect and the change notification.
                if (Schedule.Parameters.Count == 0)
                {
                    ContainerParameter<CLOScene> firstSchedule = CloUtility.GetLineairSchedule(StepValue, MaxBurningHours, MaxDimLevel, 1, ResourceLookup.GetInt(9), ResourceLookup.GetInt(9),
                                                                                               MaxBurningHours);
                    Schedule.Parameters = firstSchedule.Parameters;
                    return;
                }

                CLOScene newScene = new CLOScene(StepValue, MaxBurningHours, MaxDimLevel);
                // Between two scenes the new one takes the integer mean of its neighbours: dim
                // levels 81 and 60 with hours 1000 and 3000 give 70 and 2000.
                if (selectedScene < (Schedule.Parameters.Count - 1))
                {
                    int dimLevel = (Schedule.Parameters[selectedScene].DimLevel.Value + Schedule.Parameters[selectedScene + 1].DimLevel.Value) / 2;
                    int workingHours = (Schedule.Parameters[selectedScene].WorkingHours.Value + Schedule.Parameters[selectedScene + 1].WorkingHours.Value) / 2;
                    newScene.DimLevel.Value = dimLevel;
                    newScene.WorkingHours.Value = workingHours;
                }
                else
                {
                    // After the last scene the new one keeps that scene's dim level and moves its
                    // hours on by the ResourceLookup amount.
                    newScene.DimLevel.Value = Schedule.Parameters[selectedScene].DimLevel.Value;
                    newScene.WorkingHours.Value = Schedule.Parameters[selectedScene].WorkingHours.Value + ResourceLookup.GetInt(20);
                }

                Schedule.Parameters.Insert(selectedScene + 1, newScene);
                ValidateAndCorrect();
                InvokeViewModelChanged(false);
            }
        }

        public void NewSchedule(int numberOfScenes, int startLevel, int stopLevel, int maxWorkHours)
        {
            ContainerParameter<CLOScene> newSchedule = CloUtility.GetLineairSchedule(StepValue, MaxBurningHours, MaxDimLevel, numberOfScenes, startLevel, stopLevel,
                                                                                     maxWorkHours);
            Schedule.Parameters = newSchedule.Parameters;
            ValidateAndCorrect();
        }
        public void DefaultSchedule()
        {
            ContainerParameter<CLOScene> defaultSchedule = CloUtility.GetDefaultSchedule(StepValue, MaxBurningHours, MaxDimLevel);
            Schedule.Parameters = defaultSchedule.Parameters;
            ValidateAndCorrect();
        }

        #region equals and copy

        public override bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            CLOViewModelData otherData = other as CLOViewModelData;
            if (otherData == null)
                return false;

            // The clone is altered instead of this model, so removing duplicate scenes for the
            // comparison leaves the edited schedule untouched.
            CLOViewModelData thisCopy = (CLOViewModelData)Clone();
            thisCopy.Parameters[ParameterKeys.ScheduleKey] = CloUtility.RemoveDuplicateScenes(Schedule);

            // The comparison runs from the other model's side, against the deduplicated copy.
            return otherData.EqualsWithParams(thisCopy, compareEnable, compareConfiguration);
        }
        public override void Copy(FeatureViewModel model)
        {
            CLOViewModelData modelCLO = model as CLOViewModelData;
            if (modelCLO == null)
                throw new System.ArgumentException("Clo.Copy: model must be of type CLOViewModel.");

            // Limits are copied before base.Copy, and listeners are told of the change only after
            // both steps.
            this.StepValue = modelCLO.StepValue;
            this.MaxDimLevel = modelCLO.MaxDimLevel;
            this.MaxBurningHours = modelCLO.MaxBurningHours;
            base.Copy(model);
            InvokeViewModelChanged(false);
        }
        public override bool ExtendedEquals(FeatureViewModel other)
        {
            CLOViewModelData otherCloViewModel = other as CLOViewModelData;
            if (otherCloViewModel == null)
                return false;

            // Only the three limits are compared here; the schedule is not.
            if (this.StepValue != otherCloViewModel.StepValue) return false;
            if (this.MaxBurningHours != otherCloViewModel.MaxBurningHours) return false;
            return this.MaxDimLevel == otherCloViewModel.MaxDimLevel;
        }
        public sealed override void InitializeParameterDictionary()
        {
            // Each call discards any existing parameters and installs one empty scene container
            // under the schedule key.
            Parameters = new System.Collections.Generic.Dictionary<string, Parameter>
                             {
                                 {ParameterKeys.ScheduleKey, new ContainerParameter<CLOScene>(ParameterKeys.ScheduleKey, "")}
                             };
        }

        #endregion
    }
}
