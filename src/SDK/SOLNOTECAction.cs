/*
 * Wraps one entity action. Parameters collected by AddParameter or AddEnumParameter are registered
 * with the entity by Create, together with execute as the handler. Sequence and UI first remove
 * any action of the same name, then store the new one in owner.Actions and create it. On
 * invocation, execute prefers onExecute; otherwise it raises onExecuted and returns whatever the
 * handler left in returnedValue, converting the result with the owner's lookup. The static getters
 * read typed values out of a parameter dictionary.
 */
namespace SOLNOTEC.SDK
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Crestron.DeviceDrivers.EntityModel.Data;

    /// <summary>
    /// An action of the driver entity. Create registers it with its parameters; when the host
    /// invokes it, onExecuted runs (the result is returnedValue), or onExecute runs and its
    /// result object is returned.
    /// </summary>
    public class SOLNOTECAction
    {
        public Action<string> onConsole;
        public Action<string, Exception> onException;
        public event Action<string, IDictionary<string, DriverEntityValue>> onExecuted;
        /// <summary>
        /// When set, this replaces the onExecuted path entirely, and its return value becomes the
        /// action's result.
        /// </summary>
        public Func<string, IDictionary<string, DriverEntityValue>, object> onExecute;
        /// <summary>
        /// An onExecuted handler sets this to give the action a result, and execute clears it
        /// before each call.
        /// </summary>
        public object returnedValue;

        private readonly ICPLLCOwner owner;
        /// <summary>
        /// Maps each parameter name to its wire value type; adding a name again replaces its type.
        /// </summary>
        private readonly Dictionary<string, DriverEntityValueType> parameters = new Dictionary<string, DriverEntityValueType>();

        public SOLNOTECAction(ICPLLCOwner owner, string name) : this(owner, name, null)
        {
        }

        public SOLNOTECAction(ICPLLCOwner owner, string name, string friendlyName)
        {
            this.owner = owner;
            Name = name;
        }

        public string Name { get; }

        public void AddParameter<T>(string name, string rangeProperty = null, string typeRef = null, string availableValues = null, bool optional = false, bool nullable = false,
            string tooltip = null, string tolerance = null, string unitsProperty = null, string itemTypeRef = null, DriverEntityValueType itemValueType = DriverEntityValueType.Null)
        {
            // Only the value type that describe reports for T is kept; the other outputs are
            // discarded.
            SOLNOTECEntityConvert.describe(typeof(T), out DriverEntityValueType valueType, out DriverEntityValueType _, out string _, out string _);
            parameters[name] = valueType;
        }

        public void AddEnumParameter<T>(string name, string typeRef)
        {
            // Enum parameters travel as strings.
            parameters[name] = DriverEntityValueType.String;
        }

        /// <summary>
        /// The result is converted from the returned value, so no return type is kept.
        /// </summary>
        public void AddReturn<T>(string typeRef)
        {
        }

        public void Create(bool sequence = false, bool hidden = false)
        {
            onConsole?.Invoke("Create action " + Name);
            // Registers execute with the parameters added so far, so parameters are added before
            // Create is called.
            owner?.Entity?.AddAction(Name, parameters, execute);
        }

        private DriverEntityValue? execute(IDictionary<string, DriverEntityValue> values)
        {
            try
            {
                onConsole?.Invoke("Execute action " + Name);
                // Cleared so that a result left by an earlier call can't be returned when the
                // handler sets none.
                returnedValue = null;
                object result;
                if (onExecute != null)
                {
                    result = onExecute(Name, values);
                }
                else
                {
                    onExecuted?.Invoke(Name, values);
                    result = returnedValue;
                }
                // A null result means the action returns no value; anything else goes through the
                // same conversion SOLNOTECGetType uses.
                return result == null ? (DriverEntityValue?)null : SOLNOTECEntityConvert.toValue(result, SOLNOTECEntityConvert.lookupFor(owner));
            }
            catch (Exception ex)
            {
                // A throwing handler is logged, and the action returns no value instead of passing
                // the exception on to the host.
                onException?.Invoke("Execute Exception: " + Name, ex);
                return null;
            }
        }

        /// <summary>
        /// Registers an action without parameters under name, replacing one of the same name.
        /// </summary>
        public static SOLNOTECAction UI(ICPLLCOwner owner, string name)
        {
            return Sequence(owner, name, null);
        }

        public static SOLNOTECAction Sequence(ICPLLCOwner owner, string name, string friendlyName)
        {
            // Removing first lets the same name be registered again, replacing the earlier action
            // in both the owner and the entity.
            Remove(owner, name);
            var a = new SOLNOTECAction(owner, name, friendlyName);
            owner.Actions[name] = a;
            // The sequence flag is true exactly when a friendly name is given.
            a.Create(friendlyName != null);
            return a;
        }

        public static void Remove(ICPLLCOwner owner, string name)
        {
            owner?.Actions?.Remove(name);
            owner?.Entity?.RemoveAction(name);
        }

        #region Parameter values

        public static T getType<T>(IDictionary<string, DriverEntityValue> parameters, string name)
        {
            // A null dictionary or a missing name yields default(T): 0 for getLong, false for
            // getBool, and null for getLongNull or getString.
            return parameters != null && parameters.TryGetValue(name, out DriverEntityValue v) ? SOLNOTECEntityConvert.fromValue<T>(v) : default(T);
        }

        public static string getString(IDictionary<string, DriverEntityValue> parameters, string name) => getType<string>(parameters, name);

        public static bool getBool(IDictionary<string, DriverEntityValue> parameters, string name) => getType<bool>(parameters, name);

        public static long getLong(IDictionary<string, DriverEntityValue> parameters, string name) => getType<long>(parameters, name);

        public static double getDouble(IDictionary<string, DriverEntityValue> parameters, string name) => getType<double>(parameters, name);

        public static bool? getBoolNull(IDictionary<string, DriverEntityValue> parameters, string name) => getType<bool?>(parameters, name);

        public static long? getLongNull(IDictionary<string, DriverEntityValue> parameters, string name) => getType<long?>(parameters, name);

        public static double? getDoubleNull(IDictionary<string, DriverEntityValue> parameters, string name) => getType<double?>(parameters, name);

        /// <summary>
        /// Formats with the invariant culture, so 1.5 prints as 1.5 in every locale, and null
        /// prints as null.
        /// </summary>
        public static string getLongDisplay(long? value) => value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : "null";

        public static string getDoubleDisplay(double? value) => value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : "null";

        #endregion
    }
}
