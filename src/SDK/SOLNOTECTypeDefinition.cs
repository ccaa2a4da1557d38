/*
 * Builds entity type definitions from CLR types. FromType describes a type, walks into list items
 * or dictionary values, and registers one definition per wire id in owner.TypeDefinitions, reusing
 * any already there. Enums become string definitions with one available value per member. Other
 * types become object definitions whose properties come from the type's members, and each nested
 * typed member is registered first through AddProperty. Create turns the collected values or
 * properties into Definition.
 */
namespace SOLNOTEC.SDK
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Crestron.DeviceDrivers.EntityModel.Data;

    /// <summary>
    /// A type definition the driver registers for an enum or structured type, kept in the
    /// owner's TypeDefinitions under its wire id.
    /// </summary>
    public class SOLNOTECTypeDefinition : ICPLLCTypeDefinition
    {
        private readonly ICPLLCOwner owner;
        private readonly List<DriverEntityAvailableValue> availableValues = new List<DriverEntityAvailableValue>();
        private readonly Dictionary<string, DriverEntityPropertyDefinition> properties = new Dictionary<string, DriverEntityPropertyDefinition>();

        public SOLNOTECTypeDefinition(ICPLLCOwner owner, string name)
        {
            this.owner = owner;
            Name = name;
        }

        public string Name { get; set; }

        public DriverEntityTypeDefinition Definition { get; private set; }

        public static SOLNOTECTypeDefinition FromType(ICPLLCOwner owner, Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            SOLNOTECEntityConvert.describe(t, out DriverEntityValueType valueType, out DriverEntityValueType _, out string typeRef, out string itemTypeRef);
            // Lists, and objects without their own id, are containers: any definition belongs to
            // their item or value type, and none is made when that item has no type reference.
            if (valueType == DriverEntityValueType.List || (valueType == DriverEntityValueType.Object && typeRef == null))
            {
                Type item = SOLNOTECEntityConvert.itemType(t) ?? SOLNOTECEntityConvert.keyValueType(t);
                return item == null || itemTypeRef == null ? null : FromType(owner, item);
            }
            if (typeRef == null)
                return null;
            // A wire id that is already registered is returned as it is, so each type is built
            // only once.
            if (owner.TypeDefinitions.TryGetValue(typeRef, out ICPLLCTypeDefinition existing))
                return existing as SOLNOTECTypeDefinition;

            var d = new SOLNOTECTypeDefinition(owner, typeRef);
            if (t.IsEnum)
            {
                d.AddEnumAvailableValues(t);
            }
            else
            {
                foreach (var m in SOLNOTECEntityConvert.members(t))
                    d.AddProperty(m.Key, SOLNOTECEntityConvert.memberType(m.Value));
            }
            d.Create();
            return d;
        }

        public void AddEnumAvailableValues<T1>()
        {
            AddEnumAvailableValues(typeof(T1));
        }

        public void AddEnumAvailableValues(Type enumType)
        {
            // Each enum member is converted with enumValue and used as both value and label below.
            AddAvailableValues(Enum.GetValues(enumType).Cast<object>().Select(v => SOLNOTECEntityConvert.enumValue(v)).ToList());
        }

        public void AddAvailableValues(List<string> values)
        {
            foreach (string v in values)
                availableValues.Add(CPLLCIO.CreateAvailableValue(v, v));
        }

        public void AddProperty(string name, string typeRef)
        {
            properties[name] = new DriverEntityPropertyDefinition(new DriverEntityLocalizedString(), typeRef, null);
        }

        public void AddProperty(string name, Type type, string typeRef = null, string itemTypeRef = null, string rangeProperty = null,
            string relativeRange = null, string availableValues = null, string units = null)
        {
            SOLNOTECEntityConvert.describe(type, out DriverEntityValueType valueType, out DriverEntityValueType itemValueType, out string describedRef, out string describedItemRef);
            // A property of an enum or structured type registers that type's definition before it
            // is referenced.
            if (describedRef != null || describedItemRef != null)
                FromType(owner, type);
            // Explicit typeRef and itemTypeRef arguments override the described ones.
            var definition = new DriverEntityTypeDefinition(valueType, itemValueType, itemTypeRef ?? describedItemRef, null, units, null, null);
            properties[name] = new DriverEntityPropertyDefinition(new DriverEntityLocalizedString(), typeRef ?? describedRef, definition, rangeProperty, relativeRange, null, availableValues);
        }

        public void AddProperty<T1>(string name, string typeRef = null, string itemTypeRef = null, string rangeProperty = null, string relativeRange = null,
            string availableValues = null, string units = null)
        {
            AddProperty(name, typeof(T1), typeRef, itemTypeRef, rangeProperty, relativeRange, availableValues, units);
        }

        public void Create()
        {
            // Any available values make this a string definition; otherwise it is an object
            // definition over the properties.
            Definition = availableValues.Count > 0
                ? new DriverEntityTypeDefinition(DriverEntityValueType.String, DriverEntityValueType.Null, null, null, null, availableValues, null)
                : new DriverEntityTypeDefinition(DriverEntityValueType.Object, DriverEntityValueType.Null, null, null, null, null, properties);
            // Registration is by Name and replaces an earlier definition of the same name.
            owner.TypeDefinitions[Name] = this;
        }

        public void Remove()
        {
            owner.TypeDefinitions.Remove(Name);
        }
    }
}
