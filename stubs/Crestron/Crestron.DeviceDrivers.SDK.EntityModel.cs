// Stand-in for the host SDK, not the SDK: the driver entity and its configuration controller, kept in
// memory so that a caller can play the host (read properties, invoke actions, see events, apply
// configuration values).
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.DeviceDrivers.EntityModel.Data;

namespace Crestron.DeviceDrivers.SDK.EntityModel
{
    public delegate EntityTypeInstance EntityTypeLookup(string id);

    /// <summary>
    /// The host applies each notification as it comes, so a batch only has to be disposable.
    /// </summary>
    public class PropertyChangeTracker
    {
        public IDisposable StartBatchedUpdate(bool notify = true)
        {
            return new Batch();
        }

        private sealed class Batch : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }

    public class DriverEntityState
    {
        public DriverEntityState(IDictionary<string, DriverEntityValue> values) { PropertyValues = values; }

        public IDictionary<string, DriverEntityValue> PropertyValues { get; }
    }

    public class DelegatePropertyInstance
    {
        private readonly Func<object, EntityTypeLookup, DriverEntityValue?> getter;

        public DelegatePropertyInstance(DriverEntityPropertyDefinition definition, DriverEntityPropertyMetadata metadata, Func<object, EntityTypeLookup, DriverEntityValue?> getValue)
        {
            Definition = definition;
            Metadata = metadata;
            getter = getValue;
        }

        public DriverEntityPropertyDefinition Definition { get; }
        public DriverEntityPropertyMetadata Metadata { get; }

        public DriverEntityValue? GetValue(object entity, EntityTypeLookup lookup) => getter(entity, lookup);
    }

    public class EntityTypeInstance
    {
        public EntityTypeInstance(DriverEntityTypeDefinition definition, Type correspondingType)
        {
            Definition = definition;
            CorrespondingType = correspondingType;
        }

        public DriverEntityTypeDefinition Definition { get; }
        public Type CorrespondingType { get; }

        public virtual DriverEntityValue ToValue(object value, EntityTypeLookup lookup)
        {
            return new DriverEntityValue(value?.ToString());
        }
    }

    /// <summary>An action as the driver registered it: its parameter types and its handler.</summary>
    public class DriverEntityAction
    {
        public DriverEntityAction(string name, IDictionary<string, DriverEntityValueType> parameters, Func<IDictionary<string, DriverEntityValue>, DriverEntityValue?> handler)
        {
            Name = name;
            Parameters = parameters;
            Handler = handler;
        }

        public string Name { get; }
        public IDictionary<string, DriverEntityValueType> Parameters { get; }
        public Func<IDictionary<string, DriverEntityValue>, DriverEntityValue?> Handler { get; }
    }

    public class BaseDriverEntity
    {
        public PropertyChangeTracker PropertyChangeTracker { get; } = new PropertyChangeTracker();

        /// <summary>How often the driver told the host that its definition changed.</summary>
        public int DefinitionChangedCount { get; private set; }

        public void RaiseDefinitionChangedEvent()
        {
            DefinitionChangedCount++;
        }
    }

    public class ReflectedAttributeDriverEntity : BaseDriverEntity
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, DelegatePropertyInstance> properties = new Dictionary<string, DelegatePropertyInstance>();
        private readonly Dictionary<string, DriverEntityValue> notified = new Dictionary<string, DriverEntityValue>();
        private readonly Dictionary<string, DriverEntityAction> actions = new Dictionary<string, DriverEntityAction>();
        private readonly Dictionary<string, string> events = new Dictionary<string, string>();
        private readonly List<string> raised = new List<string>();

        public void AddProperty(ReflectedAttributeDriverEntity entity, string name, DelegatePropertyInstance property)
        {
            lock (sync) properties[name] = property;
        }

        public void RemoveProperty(string name)
        {
            lock (sync)
            {
                properties.Remove(name);
                notified.Remove(name);
            }
        }

        public void NotifyPropertyChanged(string name, DriverEntityValue value)
        {
            lock (sync) notified[name] = value;
        }

        public void NotifyPropertyChanged(string name, DriverEntityValueUpdate update)
        {
            lock (sync)
            {
                notified.TryGetValue(name, out DriverEntityValue current);
                notified[name] = update.ApplyTo(current);
            }
        }

        public DriverEntityState GetState()
        {
            var values = new Dictionary<string, DriverEntityValue>();
            foreach (var p in PropertyNames)
            {
                var v = GetPropertyValue(p);
                if (v.HasValue) values[p] = v.Value;
            }
            return new DriverEntityState(values);
        }

        public IList<string> PropertyNames
        {
            get { lock (sync) return properties.Keys.ToList(); }
        }

        public DriverEntityPropertyDefinition GetPropertyDefinition(string name)
        {
            lock (sync) return properties.TryGetValue(name, out DelegatePropertyInstance p) ? p.Definition : null;
        }

        /// <summary>The host's read of a property: its getter's current value, or null when it is not registered.</summary>
        public DriverEntityValue? GetPropertyValue(string name)
        {
            DelegatePropertyInstance p;
            lock (sync)
            {
                if (!properties.TryGetValue(name, out p)) return null;
            }
            return p.GetValue(this, null);
        }

        /// <summary>The last value the driver notified for a property, or null when none was.</summary>
        public DriverEntityValue? GetNotifiedValue(string name)
        {
            lock (sync) return notified.TryGetValue(name, out DriverEntityValue v) ? v : (DriverEntityValue?)null;
        }

        public void AddAction(string name, IDictionary<string, DriverEntityValueType> parameters, Func<IDictionary<string, DriverEntityValue>, DriverEntityValue?> handler)
        {
            lock (sync) actions[name] = new DriverEntityAction(name, parameters, handler);
        }

        public void RemoveAction(string name)
        {
            lock (sync) actions.Remove(name);
        }

        public IList<DriverEntityAction> DefinedActions
        {
            get { lock (sync) return actions.Values.ToList(); }
        }

        /// <summary>The host invokes an action by name with its parameter values and gets its result.</summary>
        public DriverEntityValue? InvokeAction(string name, IDictionary<string, DriverEntityValue> parameters = null)
        {
            DriverEntityAction a;
            lock (sync)
            {
                if (!actions.TryGetValue(name, out a)) throw new KeyNotFoundException(name);
            }
            return a.Handler(parameters ?? new Dictionary<string, DriverEntityValue>());
        }

        public void AddEvent(string name, string friendlyName)
        {
            lock (sync) events[name] = friendlyName;
        }

        public void RemoveEvent(string name)
        {
            lock (sync) events.Remove(name);
        }

        public IDictionary<string, string> DefinedEvents
        {
            get { lock (sync) return new Dictionary<string, string>(events); }
        }

        public void RaiseEvent(string name)
        {
            lock (sync) raised.Add(name);
        }

        /// <summary>The events raised so far, in order.</summary>
        public IList<string> RaisedEvents
        {
            get { lock (sync) return raised.ToList(); }
        }
    }

    public class ConfigurationItemErrors : Dictionary<string, string>
    {
    }

    public class DataDrivenConfigurationControllerArgs
    {
    }

    /// <summary>One field of the configuration screen.</summary>
    public class ConfigurationItem
    {
        public string Step { get; set; }
        public string Id { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        public DriverEntityValueType ValueType { get; set; }
        public DriverEntityValue? DefaultValue { get; set; }
        public IList<string> AvailableValues { get; set; }
        public DriverEntityValueRange Range { get; set; }
        public bool Required { get; set; }
    }

    public class DataDrivenConfigurationController
    {
        public enum ApplyConfigurationAction
        {
            Apply
        }

        private readonly List<string> steps = new List<string>();
        private readonly List<ConfigurationItem> items = new List<ConfigurationItem>();

        public IList<string> Steps => steps.ToList();

        public IList<ConfigurationItem> Items => items.ToList();

        public void AddStep(string id)
        {
            if (!steps.Contains(id)) steps.Add(id);
        }

        public void AddItem(ConfigurationItem item)
        {
            AddStep(item.Step);
            items.Add(item);
        }

        /// <summary>The host applies the values the installer typed for one step and gets back the field errors.</summary>
        public virtual ConfigurationItemErrors ApplyConfigurationItemValues(string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            return null;
        }
    }

    public class DelegateDataDrivenConfigurationController : DataDrivenConfigurationController
    {
        public delegate ConfigurationItemErrors ApplyConfigurationItemValuesFunc(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values);

        private readonly ApplyConfigurationItemValuesFunc apply;

        public DelegateDataDrivenConfigurationController(ApplyConfigurationItemValuesFunc apply)
        {
            this.apply = apply;
        }

        public override ConfigurationItemErrors ApplyConfigurationItemValues(string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            return apply(ApplyConfigurationAction.Apply, stepId, values);
        }
    }
}
