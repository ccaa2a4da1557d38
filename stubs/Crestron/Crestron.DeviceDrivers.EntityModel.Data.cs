// Stand-in for the host SDK, not the SDK: the entity value types, kept in memory.
using System.Collections.Generic;
using System.Linq;

namespace Crestron.DeviceDrivers.EntityModel.Data
{
    public enum DriverEntityValueType
    {
        Null,
        Unknown,
        String,
        Boolean,
        Integer,
        Number,
        DecimalNumber = Number,
        NumberRange,
        AbsoluteRange = NumberRange,
        RelativeRange,
        AvailableValue,
        Object,
        List
    }

    public struct DriverEntityValue
    {
        private readonly object value;

        public DriverEntityValue(string value) { this.value = value; }
        public DriverEntityValue(bool value) { this.value = value; }
        public DriverEntityValue(long value) { this.value = value; }
        public DriverEntityValue(double value) { this.value = value; }
        public DriverEntityValue(DriverEntityValueRange value) { this.value = value; }
        public DriverEntityValue(DriverEntityValueRelativeRange value) { this.value = value; }
        public DriverEntityValue(DriverEntityAvailableValue value) { this.value = value; }
        public DriverEntityValue(DriverEntityValue[] items) { value = new DriverEntityValueList(items); }

        public DriverEntityValue(KeyValuePair<string, DriverEntityValue>[] entries)
        {
            var d = new DriverEntityValueDictionary();
            foreach (var e in entries)
                d[e.Key] = e.Value;
            value = d;
        }

        public bool HasValue => value != null;

        public bool TryGetValue<T>(ref T result)
        {
            if (value is T t)
            {
                result = t;
                return true;
            }
            return false;
        }

        public T GetValueAs<T>()
        {
            return value is T t ? t : default(T);
        }

        public ICollection<T> GetValueAsList<T>()
        {
            return (value as DriverEntityValueList)?.Select(i => i.GetValueAs<T>()).ToList();
        }

        public override string ToString()
        {
            return value?.ToString() ?? string.Empty;
        }
    }

    public class DriverEntityValueRange
    {
        public DriverEntityValueRange() { }

        public DriverEntityValueRange(double? minimum, double? maximum, double? stepSize)
        {
            Minimum = minimum;
            Maximum = maximum;
            StepSize = stepSize;
        }

        public double? Minimum { get; set; }
        public double? Maximum { get; set; }
        public double? StepSize { get; set; }
    }

    public class DriverEntityValueRelativeRange
    {
        public DriverEntityValueRelativeRange(double? value) { Value = value; }

        public double? Value { get; set; }
    }

    public class DriverEntityAvailableValue
    {
        public DriverEntityAvailableValue(string value, string name)
        {
            Value = value;
            Name = name;
        }

        public string Value { get; set; }
        public string Name { get; set; }
    }

    public class DriverEntityValueList : List<DriverEntityValue>
    {
        public DriverEntityValueList(IEnumerable<DriverEntityValue> items) : base(items) { }
    }

    public class DriverEntityValueDictionary : Dictionary<string, DriverEntityValue>
    {
    }

    /// <summary>A change to one item of a list property, or a batch of them.</summary>
    public class DriverEntityValueUpdate
    {
        public enum Kind { Insert, Delete, Replace, Batch }

        public Kind Change { get; private set; }
        public int Index { get; private set; }
        public DriverEntityValue Value { get; private set; }
        public DriverEntityValueUpdate[] Updates { get; private set; }

        public static DriverEntityValueUpdate CreateListInsertion(int index, DriverEntityValue value) => new DriverEntityValueUpdate { Change = Kind.Insert, Index = index, Value = value };
        public static DriverEntityValueUpdate CreateDeletion(int index) => new DriverEntityValueUpdate { Change = Kind.Delete, Index = index };
        public static DriverEntityValueUpdate Create(int index, DriverEntityValue value) => new DriverEntityValueUpdate { Change = Kind.Replace, Index = index, Value = value };
        public static DriverEntityValueUpdate Create(DriverEntityValueUpdate[] updates) => new DriverEntityValueUpdate { Change = Kind.Batch, Updates = updates };

        /// <summary>The list value that results from applying this update to <paramref name="current"/>.</summary>
        public DriverEntityValue ApplyTo(DriverEntityValue current)
        {
            DriverEntityValueList list = null;
            var items = current.TryGetValue(ref list) ? new List<DriverEntityValue>(list) : new List<DriverEntityValue>();
            foreach (var u in Change == Kind.Batch ? Updates : new[] { this })
            {
                if (u.Change == Kind.Insert) items.Insert(u.Index, u.Value);
                else if (u.Change == Kind.Delete) items.RemoveAt(u.Index);
                else if (u.Change == Kind.Replace) items[u.Index] = u.Value;
                else return u.ApplyTo(new DriverEntityValue(items.ToArray()));
            }
            return new DriverEntityValue(items.ToArray());
        }
    }

    public class DriverEntityTypeDefinition
    {
        public DriverEntityTypeDefinition(DriverEntityValueType valueType, DriverEntityValueType itemValueType, string itemTypeRef,
            DriverEntityValueRange range = null, string units = null, ICollection<DriverEntityAvailableValue> availableValues = null,
            IDictionary<string, DriverEntityPropertyDefinition> properties = null)
        {
            ValueType = valueType;
            ItemValueType = itemValueType;
            ItemTypeRef = itemTypeRef;
            Range = range;
            Units = units;
            AvailableValues = availableValues;
            Properties = properties;
        }

        public DriverEntityValueType ValueType { get; set; }
        public DriverEntityValueType ItemValueType { get; set; }
        public string ItemTypeRef { get; set; }
        public DriverEntityValueRange Range { get; set; }
        public string Units { get; set; }
        public IEnumerable<DriverEntityAvailableValue> AvailableValues { get; set; }
        public IDictionary<string, DriverEntityPropertyDefinition> Properties { get; set; }
    }

    public class DriverEntityPropertyDefinition
    {
        public DriverEntityPropertyDefinition(DriverEntityLocalizedString name, string typeRef, DriverEntityTypeDefinition type,
            string rangeProperty = null, string relativeRangeProperty = null, string unitsProperty = null, string availableValuesProperty = null)
        {
            Name = name;
            TypeRef = typeRef;
            Type = type;
            RangeProperty = rangeProperty;
            RelativeRangeProperty = relativeRangeProperty;
            UnitsProperty = unitsProperty;
            AvailableValuesProperty = availableValuesProperty;
        }

        public DriverEntityLocalizedString Name { get; }
        public string TypeRef { get; }
        public DriverEntityTypeDefinition Type { get; }
        public string RangeProperty { get; }
        public string RelativeRangeProperty { get; }
        public string UnitsProperty { get; }
        public string AvailableValuesProperty { get; }
    }

    public class DriverEntityPropertyMetadata
    {
        public DriverEntityPropertyMetadata(bool programmable, bool ui, bool refresh)
        {
            Programmable = programmable;
            Ui = ui;
            Refresh = refresh;
        }

        public bool Programmable { get; }
        public bool Ui { get; }
        public bool Refresh { get; }
    }

    public class DriverEntityLocalizedString
    {
    }
}
