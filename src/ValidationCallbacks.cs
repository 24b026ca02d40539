using FeatureClo;
using FeatureGenerics;
using FeatureGenerics.ViewModel;
using System;
using System.Linq;
using System.Text;

/// <summary>
/// Contains the static functions to check whether a <see cref="CLOViewModelData"/> instance is valid
/// </summary>
internal static class ValidationCallbacks
{
    #region [Validate Clo Representation]
    /// <summary>
    /// Checks whether the current scene setting are clipped
    /// </summary>
    /// <param name="viewModel">The view model to check</param>
    /// <exception cref="ArgumentException">Gets throw when the passed argument is incorrect</exception>
    internal static void ValidateModel(FeatureViewModel viewModel)
    {
        if (viewModel == null)
        {
            throw new ArgumentException(FeatureGenericStrings.Validator_ViewModelIsNull);
        }

        var cloModel = viewModel as CLOViewModelData;

        if (cloModel == null)
        {
            throw new ArgumentException(string.Format(FeatureGenericStrings.Validator_IncorrectModelProvided, nameof(CloLiteViewModelData)));
        }

        // An oversized schedule is only flagged here; the working-hours check below still runs.
        if (cloModel.Schedule.Parameters.Count > cloModel.MaxNumberOfScenes)
        {
            cloModel.Schedule.Status = ParameterStatus.Error;
        }

        // This step adds nothing when the schedule is already invalid, because
        // ValidateWorkingHours only checks a valid schedule.
        ValidateWorkingHours(cloModel);
    }

    /// <summary>
    /// Checks if the schedule only contains accepted scenes. 
    /// </summary>
    /// <param name="viewModel"></param>
    internal static void CorrectModel(FeatureViewModel viewModel)
    {
        if (viewModel == null)
        {
            throw new ArgumentException(FeatureGenericStrings.Validator_ViewModelIsNull);
        }

        var cloModel = viewModel as CLOViewModelData;

        if (cloModel == null)
        {
            throw new ArgumentException(string.Format(FeatureGenericStrings.Validator_IncorrectModelProvided, nameof(CloLiteViewModelData)));
        }

        int amountOfScenes = cloModel.Schedule.Parameters.Count();
        int maxAmountScenes = cloModel.MaxNumberOfScenes;

        if (amountOfScenes > maxAmountScenes)
        {
            // In case there are more scenes, remove the scenes which are not accepted. 
            cloModel.Schedule.Parameters.RemoveRange(cloModel.MaxNumberOfScenes, cloModel.Schedule.Parameters.Count() - cloModel.MaxNumberOfScenes);
        }

        // This step repairs values in place instead of reporting them, so the schedule it leaves
        // is ordered before the first scene is forced to 0.
        ValidateWorkingHoursSchedule(cloModel);

        // The first scene always starts at 0 working hours; an empty schedule cannot be repaired
        // and is marked as an error.
        if (cloModel.Schedule.Parameters.Count != 0)
        {
            cloModel.Schedule.Parameters[0].WorkingHours.Value = 0;
            cloModel.Schedule.Parameters[0].WorkingHours.Status = ParameterStatus.Okay;
        }
        else
        {
            cloModel.Schedule.Status = ParameterStatus.Error;
            cloModel.Schedule.StatusMessage = Strings.CLOIncorrectScene;
        }

        // Sort the list of the scenes so that they're in the correct order. 
        cloModel.Schedule.Parameters.Sort();
    }

    /// <summary>
    /// Checks whether the Working hours are correct
    /// </summary>
    /// <param name="viewModel"></param>
    private static void ValidateWorkingHours(CLOViewModelData viewModel)
    {
        // The checks below run only when the schedule is already valid, and the error messages are
        // collected and written once as a single status.
        int previousWorkingHours = 0;
        int previousDimming = 0;
        StringBuilder errorMessage = new StringBuilder();
        bool isValid = viewModel.Schedule.IsValid;

        if (isValid == true)
        {
            int sceneIndex = 0;

            foreach (CLOScene scene in viewModel.Schedule.Parameters)
            {
                // The counter is 0 only for the first scene, so this branch applies to the first
                // scene alone, which must start at 0 hours.
                if (sceneIndex == 0)
                {
                    if (scene.WorkingHours.Value != 0)
                    {
                        scene.WorkingHours.StatusMessage = string.Format(Strings.CLOIncorrectWorkingHours0, sceneIndex + 1);
                        scene.WorkingHours.Status = ParameterStatus.Error;
                    }
                }
                else if ((scene.WorkingHours.Value < previousWorkingHours))
                {
                    errorMessage.Append(string.Format(Strings.CLOIncorrectWorkingHoursHigher, sceneIndex + 1)); // Put the scene number + 1 in the status message, since it starts counting at 1 and the list at 0
                }
                else if ((scene.WorkingHours.Value == previousWorkingHours) && (scene.DimLevel.Value != previousDimming))
                {
                    errorMessage.Append(string.Format(Strings.CLOIncorrectWorkingHoursSame, sceneIndex + 1));// Put the scene number + 1 in the status message, since it starts counting at 1 and the list at 0
                }
                previousWorkingHours = scene.WorkingHours.Value;
                previousDimming = scene.DimLevel.Value;

                sceneIndex += 1;
            }
            if (errorMessage.Length > 0)
            {
                viewModel.Schedule.StatusMessage = errorMessage.ToString();
                viewModel.Schedule.Status = ParameterStatus.Error;
            }
        }
        
    }

    /// <summary>
    /// Method which checks if the working hours are valid. 
    /// </summary>
    /// <param name="viewModel">The viewmodel which has to be checked</param>
    private static void ValidateWorkingHoursSchedule(CLOViewModelData viewModel)
    {
        // The previous scene's hours and dim level are kept so each scene can be compared with the
        // one before it.
        int previousWorkingHours = 0;
        int previousDimLevel = 0;
        int sceneIndex = 0;

        foreach (CLOScene scene in viewModel.Schedule.Parameters)
        {
            if (sceneIndex == 0)
            {
                if (scene.WorkingHours.Value != 0)
                {
                    viewModel.Schedule.Parameters[0].WorkingHours.Value = 0;
                    viewModel.Schedule.Parameters[0].WorkingHours.Status = ParameterStatus.Okay;
                }
            }
            else if (scene.WorkingHours.Value < previousWorkingHours)
            {
                viewModel.Schedule.Parameters[sceneIndex].WorkingHours.Value = previousWorkingHours;
                viewModel.Schedule.Parameters[sceneIndex].WorkingHours.Status = ParameterStatus.Okay;
            }
            else if(scene.WorkingHours.Value == previousWorkingHours)
            {
                // When two scenes share the same hours, the later scene takes the earlier scene's
                // dim level, so the step causes no jump in level.
                if (scene.DimLevel.Value != previousDimLevel)
                {
                    viewModel.Schedule.Parameters[sceneIndex].DimLevel.Value = previousDimLevel;
                    viewModel.Schedule.Parameters[sceneIndex].DimLevel.Status = ParameterStatus.Okay;
                }   
            }

            previousWorkingHours = scene.WorkingHours.Value;

            sceneIndex += 1;
            previousDimLevel = scene.DimLevel.Value;

        }
    }
    #endregion
}
