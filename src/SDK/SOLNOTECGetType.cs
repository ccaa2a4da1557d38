/*
 * Maps a CLR type to the property category that properties use, and converts values to entity
 * values: relative ranges are wrapped directly and everything else goes through
 * SOLNOTECEntityConvert.
 */
namespace SOLNOTEC.SDK
{
    using System;
    using System.Collections.Generic;
    using Crestron.DeviceDrivers.EntityModel.Data;

    /// <summary>
    /// Classifies a property's CLR type and converts its values for the entity.
    /// </summary>
    public static class SOLNOTECGetType
    {
        public static PropertyTypes getPropertyType<T>()
        {
            // A nullable type is classified by its underlying type, so int? gives Int32.
            Type t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);

            if (t == typeof(string)) return PropertyTypes.String;
            if (t == typeof(double)) return PropertyTypes.Double;
            if (t == typeof(short)) return PropertyTypes.Int16;
            if (t == typeof(int)) return PropertyTypes.Int32;
            if (t == typeof(long)) return PropertyTypes.Int64;
            if (t == typeof(bool)) return PropertyTypes.Boolean;
            if (t == typeof(DriverEntityValueRange)) return PropertyTypes.DriverEntityValueRange;
            if (t == typeof(DriverEntityValueRelativeRange)) return PropertyTypes.DriverEntityValueRelativeRange;
            // The order matters: collections of available values are caught before the general
            // list test, and lists are caught before dictionaries and objects.
            if (typeof(IEnumerable<DriverEntityAvailableValue>).IsAssignableFrom(t)) return PropertyTypes.DriverEntityAvailableValue;
            if (t.IsEnum) return PropertyTypes.Enum;
            if (SOLNOTECEntityConvert.itemType(t) != null) return PropertyTypes.Objects;
            if (SOLNOTECEntityConvert.isDictionary(t) || SOLNOTECEntityConvert.isObject(t)) return PropertyTypes.Object;
            return PropertyTypes.Unknown;
        }

        public static DriverEntityValue getDriverEntityValue<T>(ICPLLCOwner owner, PropertyTypes type, T value, string name, bool tracking)
        {
            // A null relative range becomes an empty entity value.
            if (type == PropertyTypes.DriverEntityValueRelativeRange)
                return value == null ? new DriverEntityValue() : new DriverEntityValue((DriverEntityValueRelativeRange)(object)value);
            return SOLNOTECEntityConvert.toValue(value, SOLNOTECEntityConvert.lookupFor(owner));
        }
    }
}
