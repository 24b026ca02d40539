// Stand-in for the host framework's view model layer (namespace FeatureGenerics.ViewModel):
// feature view models, parameters with an optional range, containers of parameters and their
// status, as far as the plug-ins use them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace FeatureGenerics.ViewModel
{
    public enum ParameterStatus
    {
        Normal,
        Okay,
        Warning,
        Error
    }

    /// <summary>
    /// Only the host's display reads a serialized item's name, value and unit; the stand-in keeps
    /// just the items that its callers add.
    /// </summary>
    public class SerializedFeatureItemData
    {
        public SerializedFeatureItemData(string name, string value, string unit, List<SerializedFeatureItemData> itemValues)
        {
            ItemValues = itemValues ?? new List<SerializedFeatureItemData>();
        }

        public List<SerializedFeatureItemData> ItemValues { get; }
    }

    public static class ViewModelUtility
    {
        /// <summary>
        /// The worst status of the parameters; the message joins the messages of those that have it.
        /// </summary>
        public static ParameterStatus GetCombinedStatus(List<Parameter> parameters, ref string message)
        {
            ParameterStatus status = parameters.Select(p => p.Status).DefaultIfEmpty(ParameterStatus.Normal).Max();
            message = string.Join(Environment.NewLine, parameters.Where(p => p.Status == status && !string.IsNullOrEmpty(p.StatusMessage)).Select(p => p.StatusMessage));
            return status;
        }
    }

    public abstract class Parameter
    {
        protected ParameterStatus _status;
        protected string _message = string.Empty;

        protected Parameter(string name, string readableName)
        {
            Name = name;
            ReadableName = readableName;
        }

        public event EventHandler ValueChanged;

        public string Name { get; }
        public string ReadableName { get; }
        public string Unit { get; set; }
        public ParameterStatus Status { get { return _status; } set { _status = value; } }
        public string StatusMessage { get { return _message; } set { _message = value; } }
        public virtual bool IsValid => _status != ParameterStatus.Error;

        public abstract void Copy(Parameter other);
        public abstract object Clone();
        public abstract bool Equals(Parameter other);
        public abstract void Clip();
        public abstract void Validate();

        public virtual SerializedFeatureItemData Serialize()
        {
            return new SerializedFeatureItemData(ReadableName, string.Empty, Unit, null);
        }

        protected void InvokeValueChanged()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A value with a range only where Min or Max is set. Setting the value validates it.
    /// </summary>
    public class Parameter<T> : Parameter
    {
        private T _value;
        private T _min;
        private T _max;
        private bool _hasMin;
        private bool _hasMax;

        public Parameter(string name, string readableName) : base(name, readableName)
        {
        }

        public T Value
        {
            get { return _value; }
            set
            {
                bool changed = !EqualityComparer<T>.Default.Equals(_value, value);
                _value = value;
                Validate();
                if (changed)
                {
                    InvokeValueChanged();
                }
            }
        }

        public T Min { get { return _min; } set { _min = value; _hasMin = true; } }
        public T Max { get { return _max; } set { _max = value; _hasMax = true; } }

        private bool BelowMin => _hasMin && Comparer<T>.Default.Compare(_value, _min) < 0;
        private bool AboveMax => _hasMax && Comparer<T>.Default.Compare(_value, _max) > 0;

        public override void Validate()
        {
            if (BelowMin || AboveMax)
            {
                _status = ParameterStatus.Error;
                _message = string.Format(CultureInfo.InvariantCulture, "{0} must be within {1} - {2}", ReadableName, _min, _max);
            }
            else
            {
                _status = ParameterStatus.Normal;
                _message = string.Empty;
            }
        }

        /// <summary>
        /// A value out of range is set to the nearest limit and marked Okay.
        /// </summary>
        public override void Clip()
        {
            if (BelowMin || AboveMax)
            {
                Value = BelowMin ? _min : _max;
                _status = ParameterStatus.Okay;
            }
            else
            {
                Validate();
            }
        }

        public override void Copy(Parameter other)
        {
            Parameter<T> source = (Parameter<T>)other;
            _min = source._min;
            _hasMin = source._hasMin;
            _max = source._max;
            _hasMax = source._hasMax;
            Value = source.Value;
            _status = source._status;
            _message = source._message;
        }

        public override object Clone()
        {
            Parameter<T> clone = new Parameter<T>(Name, ReadableName) { Unit = Unit };
            clone.Copy(this);
            return clone;
        }

        public override bool Equals(Parameter other)
        {
            return other is Parameter<T> parameter && EqualityComparer<T>.Default.Equals(_value, parameter._value);
        }
    }

    /// <summary>
    /// An ordered list of parameters; two containers are equal when their items are, in order.
    /// </summary>
    public class ContainerParameter<T> : Parameter where T : Parameter
    {
        public ContainerParameter(string name, string readableName) : base(name, readableName)
        {
        }

        public List<T> Parameters { get; set; } = new List<T>();

        public override bool IsValid => base.IsValid && Parameters.All(p => p.IsValid);

        public override void Clip()
        {
            foreach (T parameter in Parameters)
            {
                parameter.Clip();
            }
        }

        public override void Validate()
        {
            foreach (T parameter in Parameters)
            {
                parameter.Validate();
            }
            _status = ViewModelUtility.GetCombinedStatus(Parameters.Cast<Parameter>().ToList(), ref _message);
        }

        public override void Copy(Parameter other)
        {
            ContainerParameter<T> source = (ContainerParameter<T>)other;
            Parameters = source.Parameters.Select(p => (T)p.Clone()).ToList();
            _status = source._status;
            _message = source._message;
        }

        public override object Clone()
        {
            ContainerParameter<T> clone = new ContainerParameter<T>(Name, ReadableName);
            clone.Copy(this);
            return clone;
        }

        public override bool Equals(Parameter other)
        {
            return other is ContainerParameter<T> container && Parameters.Count == container.Parameters.Count
                && Parameters.Zip(container.Parameters, (a, b) => a.Equals((Parameter)b)).All(equal => equal);
        }
    }

    public abstract class FeatureViewModel
    {
        protected bool _enabled;

        protected FeatureViewModel(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
        {
            FeatureId = featureId;
            ReadableName = readableName;
            FeatureVersion = featureVersion;
            FeatureIdExtension = featureIdExtension;
            Parameters = new Dictionary<string, Parameter>();
        }

        /// <summary>
        /// Raised on a change of the model; the argument is the one given to InvokeViewModelChanged.
        /// </summary>
        public event EventHandler<bool> ViewModelChanged;

        public string FeatureId { get; }
        public string ReadableName { get; }
        public int FeatureVersion { get; }
        public int? FeatureIdExtension { get; }
        public bool HasEnabled => true;
        public bool FeatureEnabled { get { return _enabled; } set { _enabled = value; } }
        public Dictionary<string, Parameter> Parameters { get; set; }
        public Action<FeatureViewModel> ValidateModelDelegate { get; set; }
        public Action<FeatureViewModel> CorrectModelDelegate { get; set; }
        public bool IsValid => Parameters.Values.All(p => p.IsValid);

        public abstract object Clone();
        public abstract void InitializeParameterDictionary();
        public abstract bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration);

        public virtual bool ExtendedEquals(FeatureViewModel other)
        {
            return true;
        }

        /// <summary>
        /// Validates the parameters, then the model as a whole.
        /// </summary>
        public void Validate()
        {
            foreach (Parameter parameter in Parameters.Values)
            {
                parameter.Validate();
            }
            ValidateModelDelegate?.Invoke(this);
        }

        /// <summary>
        /// Clips the parameters, corrects the model as a whole, then validates it.
        /// </summary>
        public void ValidateAndCorrect()
        {
            foreach (Parameter parameter in Parameters.Values)
            {
                parameter.Clip();
            }
            CorrectModelDelegate?.Invoke(this);
            Validate();
        }

        public virtual void Copy(FeatureViewModel model)
        {
            _enabled = model._enabled;
            foreach (KeyValuePair<string, Parameter> entry in model.Parameters)
            {
                Parameters[entry.Key].Copy(entry.Value);
            }
        }

        /// <summary>
        /// Compares the enabled state and the parameter values, each only when asked.
        /// </summary>
        public bool EqualsWithParams(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            if (compareEnable && FeatureEnabled != other.FeatureEnabled)
            {
                return false;
            }
            return !compareConfiguration || Parameters.All(entry => other.Parameters.TryGetValue(entry.Key, out Parameter parameter) && entry.Value.Equals(parameter));
        }

        protected void SubscribeEvents()
        {
            foreach (Parameter parameter in Parameters.Values)
            {
                parameter.ValueChanged += OnParameterValueChanged;
            }
        }

        protected void UnsubscribeEvents()
        {
            foreach (Parameter parameter in Parameters.Values)
            {
                parameter.ValueChanged -= OnParameterValueChanged;
            }
        }

        protected void InvokeViewModelChanged(bool structureChanged = false)
        {
            ViewModelChanged?.Invoke(this, structureChanged);
        }

        private void OnParameterValueChanged(object sender, EventArgs e)
        {
            InvokeViewModelChanged();
        }
    }
}
