/*
 * Models one scene as a view-model parameter made of two integer sub-parameters, working hours and
 * dim level. Both are registered in a keyed map, and validity, validation, clipping, equality and
 * serialization all iterate over that map. Validate and Clip first run each sub-parameter's own
 * checks. If working hours is still Normal, they then enforce that it is a multiple of the step
 * size, by warning or by rounding, and fold the sub-statuses into this scene's status. Scenes sort
 * by working hours, and cloning builds a new scene from clones of both sub-parameters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureClo
{
	public class CLOScene : Parameter, IComparable
	{

		/// <summary>
		/// Keyed by ParameterKeys; the copy constructor's Equals looks up the other scene's entries
		/// by these same keys.
		/// </summary>
		private readonly Dictionary<string, Parameter> _parameters = new Dictionary<string, Parameter>();

		private readonly int _stepSize;

		private readonly Parameter<int> _workingHours = new Parameter<int>(ParameterKeys.SceneKey,Strings.CloWorkingHoursReadableName)
		{
			Unit = FeatureGenerics.FeatureGenericStrings.ViewModel_Hours
		};
		
		private readonly Parameter<int> _dimLevel = new Parameter<int>(ParameterKeys.DimLevelKey,Strings.CloDimLevelReadableName)
		{
			Unit = FeatureGenerics.FeatureGenericStrings.ViewModel_Percentage
		};

		/// <summary>
		/// Bounds are set after registration; the map holds the same objects, so the new limits
		/// apply through it.
		/// </summary>
		public CLOScene(int stepSize, int maxBurningHours, int maxDimLevel) : base(Strings.CloSceneReadableName, "")
		{
			BuildParameterList();
			_stepSize = stepSize;
			WorkingHours.Min = 0;
			WorkingHours.Max = maxBurningHours;
			DimLevel.Min = 0;
			DimLevel.Max = maxDimLevel;
		}

		/// <summary>
		/// The fields are replaced with clones before BuildParameterList, so the map refers to the
		/// clones rather than the source scene's parameters.
		/// </summary>
		public CLOScene(CLOScene scene, int stepSize) : base(scene.Name, "")
		{
			_stepSize = stepSize;
			_workingHours = (Parameter<int>) scene.WorkingHours.Clone();
			_dimLevel = (Parameter<int>) scene.DimLevel.Clone();
			BuildParameterList();
		}

		public Parameter<int> WorkingHours => _workingHours;

		public Parameter<int> DimLevel => _dimLevel;

		public int StepSize => _stepSize;

		public override bool IsValid
		{
			get
			{
				bool isValid = true;
				// Every parameter is evaluated, so the scene is valid only when all entries are.
				foreach (Parameter parameter in _parameters.Values)
				{
					isValid &= parameter.IsValid;
				}
				return isValid;
			}
		}

		internal Dictionary<string, Parameter> ParameterMap => _parameters;

		public override string ToString()
		{
			string s = String.Empty;

			s += String.Format(WorkingHours.Name + @" (h): " + WorkingHours.Value.ToString(CultureInfo.InvariantCulture) + Environment.NewLine);
			s += String.Format(DimLevel.Name + @" (%): " + DimLevel.Value.ToString(CultureInfo.InvariantCulture) + Environment.NewLine);
			return s;
		}

		public override void Copy(Parameter other)
		{
			// Copies values into the existing sub-parameter objects, so the map entries stay the
			// same instances.
			CLOScene otherScene = (CLOScene)other;
			_workingHours.Copy(otherScene.WorkingHours);
			_dimLevel.Copy(otherScene.DimLevel);
		}

		/// <summary>
		/// Orders scenes by working hours ascending; dim level does not affect the order.
		/// </summary>
		public int CompareTo(object obj)
		{
			CLOScene otherScene = (CLOScene) obj;

			if (otherScene.WorkingHours.Value > _workingHours.Value)
			{
				return -1;
			}
			return otherScene.WorkingHours.Value < _workingHours.Value ? 1 : 0;
		}

		public override object Clone()
		{
			return new CLOScene(this, _stepSize);
		}

		/// <summary>
		/// Unlike the object overload, this one also requires equal step sizes.
		/// </summary>
		public override bool Equals(Parameter other)
		{
			CLOScene otherScene = other as CLOScene;
			if (otherScene == null)
			{
				return false;
			}

			bool isEqual = true;
			foreach (KeyValuePair<string, Parameter> entry in _parameters)
			{
				isEqual &= (entry.Value.Equals(otherScene.ParameterMap[entry.Key]));
			}

			if (isEqual == false)
			{
				return false;
			}

			return _stepSize.Equals(otherScene._stepSize);
		}

		public override bool Equals(object obj)
		{
			CLOScene otherScene = obj as CLOScene;
			if (otherScene == null)
			{
				return false;
			}
			bool isEqual = true;
			foreach (KeyValuePair<string, Parameter> entry in _parameters)
			{
				isEqual &= entry.Value.Equals(otherScene.ParameterMap[entry.Key]);
			}
			return isEqual;
		}

		public override int GetHashCode()
		{
			// A constant hash stays consistent with Equals while the compared values change.
			return 1;
		}

		public override void Clip()
		{
			foreach (Parameter parameter in _parameters.Values)
			{
				parameter.Clip();
			}

			if (WorkingHours.Status == ParameterStatus.Normal)
			{

				if (_workingHours.Value%_stepSize != 0)
				{
					// Rounds to the nearest step, for example 1300 with step 500 gives 2.6, then
					// 3, then 1500; Validate then refreshes the status.
					_workingHours.Value = (int)Math.Round(WorkingHours.Value / (double)_stepSize) * _stepSize;
					_workingHours.Validate();
				}
			}
			_status = ViewModelUtility.GetCombinedStatus(_parameters.Values.ToList(), ref _message);
		}

		public override void Validate()
		{
			foreach (Parameter parameter in _parameters.Values)
			{
				parameter.Validate();
			}

			if (WorkingHours.Status == ParameterStatus.Normal)
			{
				if (WorkingHours.Value % _stepSize != 0)
				{
					// Only a value that passed its own range check gets this warning, so range
					// errors are not overwritten.
					WorkingHours.Status = ParameterStatus.Warning;
					WorkingHours.StatusMessage = @"Must be in steps of " + _stepSize;
				}
			}

			_status = ViewModelUtility.GetCombinedStatus(_parameters.Values.ToList(), ref _message);
		}

		public override SerializedFeatureItemData Serialize()
		{
			SerializedFeatureItemData serializedFeatureItemData = new SerializedFeatureItemData(ReadableName, "", "",
				null);
			foreach (Parameter parameter in _parameters.Values)
			{
				// Adds one serialized item per map entry.
				serializedFeatureItemData.ItemValues.Add(parameter.Serialize());
			}
			return serializedFeatureItemData;
		}

		private void BuildParameterList()
		{
			_parameters.Add(ParameterKeys.SceneKey, _workingHours);
			_parameters.Add(ParameterKeys.DimLevelKey, _dimLevel);
		}
	}
}
