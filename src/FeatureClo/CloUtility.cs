using System;
using System.Collections.Generic;
using FeatureGenerics.ViewModel;

namespace FeatureClo
{
    public static class CloUtility
    {
        /// <summary>
        /// Return a list of scenes with a 2 sections dim level increase. Working hours are equally distributed.
        /// </summary>
        /// <param name="stepValue">Minimal workinghours or dimlevel value.</param>
        /// <param name="cloMaxWorkingHours">The max working hours.</param>
        /// <param name="cloMaxDimLevel">The max dimlevel.</param>
        /// <returns>List of scenes.</returns>
        public static ContainerParameter<CLOScene> GetDefaultSchedule(int stepValue, int cloMaxWorkingHours, int cloMaxDimLevel)
        {
            // Always builds 14 scenes, while the time step is max working hours / 16. For example,
            // with a max of 1600 the times are 0, 100, ..., 1300.
            ContainerParameter<CLOScene> container = new ContainerParameter<CLOScene>("List of scenes", string.Empty);
            float equalWorkingHours = cloMaxWorkingHours / 16f;
            float time = 0;

            for (int i = 0; i < 14; ++i)
            {
                CLOScene scene = new CLOScene(stepValue, cloMaxWorkingHours, cloMaxDimLevel);
                scene.WorkingHours.Value = (int)time;
                // The dim level grows with the square of the index, rounded to nearest: i = 0
                // gives 0, i = 4 gives (int)(0.5 + 2) = 2, and i = 13 gives (int)21.625 = 21.
                scene.DimLevel.Value = (int)(0.5f + (i * i) / 8f);
                container.Parameters.Add(scene);
                time += equalWorkingHours;
            }

            return container;
        }

        /// <summary>
        /// Return a list of scenes which represent a lineair dimmed plan.
        /// </summary>
        /// <param name="stepValue">Scene time step value.</param>
        /// <param name="cloMaxWorkingHours">Max scene time.</param>
        /// <param name="cloMaxDimLevel">Max dimming level.</param>
        /// <param name="numberOfScenes">Number of scenes in the list.</param>
        /// <param name="startLevel">Start dimming value.</param>
        /// <param name="stopLevel">Stop dimming value.</param>
        /// <param name="stopWorkingHours">Stop working hours value.</param>
        /// <returns>List of scenes.</returns>
        public static ContainerParameter<CLOScene> GetLineairSchedule(int stepValue, int cloMaxWorkingHours, int cloMaxDimLevel, int numberOfScenes, int startLevel, int stopLevel, int stopWorkingHours)
        {
            ContainerParameter<CLOScene> container = new ContainerParameter<CLOScene>("List of scenes", string.Empty);
            float workHoursEqualStep, workingHours;
            float dimLevel;
            float dimLevelStep;
            // The step divides by numberOfScenes - 1 so that the last scene lands on the stop
            // values. For example, stopWorkingHours 1000 with 5 scenes gives times 0, 250, 500,
            // 750, 1000.
            workHoursEqualStep = (float)stopWorkingHours / (numberOfScenes - 1);
            dimLevelStep = (float)(stopLevel - startLevel) / (numberOfScenes - 1);
            workingHours = 0;
            dimLevel = startLevel;
            for (int i = 0; i < numberOfScenes; ++i)
            {
                CLOScene scene = new CLOScene(stepValue, cloMaxWorkingHours, cloMaxDimLevel);
                // Values accumulated as floats can truncate just below the target, so the last
                // scene is set to stopLevel and, after the first scene, to stopWorkingHours directly.
                scene.DimLevel.Value = i == (numberOfScenes - 1) ? stopLevel : (int)dimLevel; // set stopvalue on the last scene
                scene.WorkingHours.Value = i > 0 && i == (numberOfScenes - 1) ? stopWorkingHours : (int)workingHours;
                container.Parameters.Add(scene);
                workingHours += workHoursEqualStep;
                dimLevel += dimLevelStep;
            }

            return container;
        }

        /// <summary>
        /// Only drops a scene that equals the scene directly before it. Equal scenes that are not
        /// adjacent are kept.
        /// </summary>
        public static ContainerParameter<CLOScene> RemoveDuplicateScenes(ContainerParameter<CLOScene> schedule)
        {
            int numberOfScenes = schedule.Parameters.Count;
            int numberOfScenesCheck = 2;
            
            // A schedule with 0 or 1 scenes is returned as the same instance, not a copy.
            if (numberOfScenes < numberOfScenesCheck)
            {
                return schedule;
            }

            ContainerParameter<CLOScene> uniqueScenes = new ContainerParameter<CLOScene>("List of scenes", string.Empty);
            // The first scene is always kept. Each later scene is compared with the previous scene
            // in the input, not with the last one kept.
            uniqueScenes.Parameters.Add(schedule.Parameters[0]);

            for (int z = 1; z < schedule.Parameters.Count; ++z)
            {
                if (schedule.Parameters[z].Equals((Parameter)schedule.Parameters[z - 1])) 
                {
                    //skip dubbles
                    continue;
                }

                uniqueScenes.Parameters.Add(schedule.Parameters[z]);
            }

            return uniqueScenes;
        }

        /// <summary>
        /// Removes a scene only when both its time and its dim level match the scene directly
        /// before it. For example, (10,5),(10,5),(10,6) becomes (10,5),(10,6).
        /// </summary>
        public static List<CloScene> RemoveDuplicateScenes(List<CloScene> scenes)
        {
            int numberOfScenes = scenes.Count;
            int numberOfScenesCheck = 2;
            
            // Lists with fewer than 2 scenes are returned as the same instance.
            if (numberOfScenes < numberOfScenesCheck)
            {
                return scenes;
            }

            var uniqueScenes = new List<CloScene>();
            uniqueScenes.Add(scenes[0]);

            for (int z = 1; z < scenes.Count; ++z)
            {
                int time = scenes[z].Time;
                int timePrevious = scenes[z - 1].Time;
                if (time == timePrevious) // Dubbles only happen with same time. Compare dimlevel.
                {
                    if (scenes[z].DimLevel != scenes[z - 1].DimLevel)
                    { // Not the same dimlevel. Add to list.
                        uniqueScenes.Add(scenes[z]); 
                        continue;
                    }

                    continue; // Same dimlevel and same wh
                }
                 
                uniqueScenes.Add(scenes[z]);
            }

            return uniqueScenes;
        }
    }
}
