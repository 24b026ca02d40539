using FeatureGenerics;
using FeatureGenerics.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Utility;

namespace FeatureClo
{
    /// <summary>
    /// Clo lite view model data.
    /// </summary>
    public class CloLiteViewModelData : FeatureViewModel
    {
        #region [Constants] 
        /// <summary>
        /// The step value.
        /// </summary>
        private const int STEP_VALUE = 1000;

        /// <summary>
        /// The number of scenes.
        /// </summary>
        private const int NUMBER_OF_SCENES = 16;

        /// <summary>
        /// The minimum value of the maximum working hours
        /// </summary>
        private const int MIN_MAX_WORKING_HOURS = 0;

        /// <summary>
        /// The Maximum value of the maximum working hours
        /// </summary>
        private const int MAX_MAX_WORKING_HOURS = 120000;

        /// <summary>
        /// The default value of the maximum working hours
        /// </summary>
        private const int DEFAULT_MAX_WORKING_HOURS = 64000;

        /// <summary>
        /// The minimum value of the initial power level
        /// </summary>
        private const int MIN_INITIAL_POWER_LEVEL = 1;

        /// <summary>
        /// The maximum value of the initial power level
        /// </summary>
        private const int MAX_INITIAL_POWER_LEVEL = 100;

        /// <summary>
        /// The default value of the initial power value
        /// </summary>
        private const int DEFAULT_INITIAL_POWER_LEVEL = 80;
        #endregion

        #region [Constructor]
        /// <summary>
        /// Generates a new instance of the <see cref="CloLiteViewModelData"/>.  
        /// </summary>
        /// <param name="featureId">The unique identifier of this feature.  Must be an alphanumeric value without any spaces or special characters</param>
        /// <param name="readableName">The user-friendly name</param>
        /// <param name="featureVersion">The feature version of this feature</param>
        /// <param name="featureIdExtension">
        /// The custom feature id extension. This will be added to the logging id if provided. 
        /// This overrides any availability data logging id extension.
        /// </param>
        public CloLiteViewModelData(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
            :base (featureId, readableName, featureVersion, featureIdExtension)
        {
            // Parameters is rebuilt by InitializeParameterDictionary, so the limits and defaults
            // below can only be set after it runs; MaximumWorkingHours and InitialPowerLevel look
            // their entries up by key.
            _enabled = false;
            StepValue = STEP_VALUE;
            InitializeParameterDictionary();

            MaximumWorkingHours.Min = MIN_MAX_WORKING_HOURS;
            MaximumWorkingHours.Max = MAX_MAX_WORKING_HOURS;
            MaximumWorkingHours.Value = DEFAULT_MAX_WORKING_HOURS;
            InitialPowerLevel.Min = MIN_INITIAL_POWER_LEVEL;
            InitialPowerLevel.Max = MAX_INITIAL_POWER_LEVEL;
            InitialPowerLevel.Value = DEFAULT_INITIAL_POWER_LEVEL;
        }

        /// <summary>
        /// Copy constructor for the <see cref="CloLiteViewModelData"/>
        /// </summary>
        /// <param name="model">The other instance to copy from.</param>
        private CloLiteViewModelData(CloLiteViewModelData model)
            :base(model.FeatureId, model.ReadableName, model.FeatureVersion, model.FeatureIdExtension)
        {
            // The dictionary must exist before base.Copy so the copied parameter values have
            // entries to land in.
            StepValue = model.StepValue;
            InitializeParameterDictionary();
            base.Copy(model);
        }
        #endregion

        #region [Properties]
        /// <summary>
        /// The step value of the schedule
        /// </summary>
        public int StepValue { get; set; }

        /// <summary>
        /// Gets the parameter that represents the Maximum Working Hours
        /// </summary>
        public Parameter<int> MaximumWorkingHours => (Parameter<int>)Parameters[CloLiteConstants.MaximumWorkingHoursReadableName];

        /// <summary>
        /// Gets the parameter that represents the Initial Power Level
        /// </summary>
        public Parameter<int> InitialPowerLevel => (Parameter<int>)Parameters[CloLiteConstants.InitialPowerLevelReadableName];
        #endregion

        #region [Methods]

        /// <summary>
        /// Generates a schedule
        /// </summary>
        /// <returns>The schedule</returns>
        public ContainerParameter<CLOScene> GenerateSchedule()
        {
            // The instance's own Max values bound the linear schedule, while the current Value
            // fields set its start level and end hour, with StepValue as the step size and 16
            // scenes.
            var schedule = CloUtility.GetLineairSchedule(StepValue, MaximumWorkingHours.Max, InitialPowerLevel.Max, NUMBER_OF_SCENES, InitialPowerLevel.Value, InitialPowerLevel.Max, MaximumWorkingHours.Value);

            // Clip is applied so the returned schedule matches the clipped form that SetSchedule
            // compares against.
            schedule.Clip();
            return schedule;
        }
        /// <summary>
        /// Sets the schedule
        /// </summary>
        /// <param name="schedule">The schedule</param>
        public void SetSchedule(ContainerParameter<CLOScene> schedule)
        {
            ContainerParameter<CLOScene> checkedSchedule;

            // The model is derived back from the schedule: the last scene's working hours become
            // the maximum working hours and the first scene's dim level the initial power level.
            if (schedule.Parameters.Any() == true)
            {
                MaximumWorkingHours.Value = schedule.Parameters.Last().WorkingHours.Value;
                InitialPowerLevel.Value = schedule.Parameters.First().DimLevel.Value;
            }
            else
            {
                // An empty schedule sets maximum working hours to 0 and initial power to 0, below
                // its minimum of 1, and both parameters are then marked as errors.
                MaximumWorkingHours.Value = MIN_MAX_WORKING_HOURS;
                InitialPowerLevel.Value = 0;
                ScheduleFailed();
                return;
            }

            // Fixed limits are used here instead of the parameter Min/Max and StepValue, so the
            // check does not depend on values copied or changed at runtime.
            checkedSchedule = CloUtility.GetLineairSchedule(STEP_VALUE, MAX_MAX_WORKING_HOURS, MAX_INITIAL_POWER_LEVEL, NUMBER_OF_SCENES, InitialPowerLevel.Value, MAX_INITIAL_POWER_LEVEL, MaximumWorkingHours.Value);
            checkedSchedule.Clip();
            // Duplicate scenes are removed before comparing, so a loaded schedule that is already
            // free of duplicates can still match.
            checkedSchedule = CloUtility.RemoveDuplicateScenes(checkedSchedule);

            // A schedule passes only when it equals exactly the linear schedule rebuilt from its
            // own first dim level and last working hours. For example, a first scene at 80% and a
            // last scene at 64000 hours must match what the constructor defaults produce.
            if (schedule.Equals(checkedSchedule))
            {
                SchedulePassed();
            }
            else
            {
                ScheduleFailed();
            }
        }

        /// <summary>
        /// Clones the view model
        /// </summary>
        /// <returns>Returns a clone of the view model</returns>
        public override object Clone()
        {
            // The private copy constructor copies StepValue and the parameter values.
            return new CloLiteViewModelData(this);
        }

        /// <summary>
        /// Checks if the parameter are equal
        /// </summary>
        /// <param name="other">The other view model</param>
        /// <returns>returns true/false depending on equality</returns>
        public override bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            var otherClo = other as CloLiteViewModelData;
            if (otherClo == null)
            {
                return false;
            }
            // The type check guards against other feature models, and parameter comparison is left
            // to the base implementation.
            return EqualsWithParams(other, compareEnable, compareConfiguration);
        }

        /// <summary>
        /// Copies the model.
        /// </summary>
        /// <param name="model">The other model to copy.</param>
        public override void Copy(FeatureViewModel model)
        {
            CloLiteViewModelData cloModel = model as CloLiteViewModelData;
            if (cloModel == null)
            {
                // Only another CloLiteViewModelData can be copied, because StepValue exists only
                // on this type.
                throw new ArgumentException(nameof(model));
            }
            StepValue = cloModel.StepValue;
            base.Copy(cloModel);
            // Listeners are notified only after both StepValue and the parameters have been
            // copied.
            InvokeViewModelChanged(false);
        }

        /// <summary>
        /// Initializes the parameter dictionary
        /// </summary>
        public sealed override void InitializeParameterDictionary()
        {
            // The keys must equal CloLiteConstants, because the property getters cast the value
            // found under those keys to Parameter<int>.
            Parameters = new Dictionary<string, Parameter>
            {
                { CloLiteConstants.MaximumWorkingHoursReadableName, new Parameter<int>(CloLiteConstants.MaximumWorkingHoursReadableName, Strings.CloLiteMaximumWorkingHoursReadableName) { Unit = FeatureGenericStrings.ViewModel_Hours} },
                { CloLiteConstants.InitialPowerLevelReadableName, new Parameter<int>(CloLiteConstants.InitialPowerLevelReadableName, Strings.CloLiteInitialPowerLevelReadableName) { Unit = FeatureGenericStrings.ViewModel_Percentage } },
            };
        }

        /// <summary>
        /// Invoked when the schedule has failed
        /// </summary>
        private void ScheduleFailed()
        {
            // Both parameters are flagged together, because the schedule is derived from the two
            // of them jointly.
            MaximumWorkingHours.Status = ParameterStatus.Error;
            InitialPowerLevel.Status = ParameterStatus.Error;
            MaximumWorkingHours.StatusMessage = Strings.CLOLiteIncorrectSchedule;
            InitialPowerLevel.StatusMessage = Strings.CLOLiteIncorrectSchedule;

        }

        /// <summary>
        /// invoked when the schedule has passed
        /// </summary>
        private void SchedulePassed()
        {
            MaximumWorkingHours.Status = ParameterStatus.Okay;
            InitialPowerLevel.Status = ParameterStatus.Okay;
            // Clearing the messages removes any text left over from an earlier failed check.
            MaximumWorkingHours.StatusMessage = string.Empty;
            InitialPowerLevel.StatusMessage = string.Empty;
        }
        #endregion
    }
}
