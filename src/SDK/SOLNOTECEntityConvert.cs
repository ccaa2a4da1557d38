/*
 * Converts between CLR values and the driver SDK's DriverEntityValue wire form in both directions,
 * using reflection to describe, read and build structured types. Naming helpers derive wire ids
 * for types, members and enum values. Classification helpers decide which wire shape a CLR type
 * takes, and describe maps a type to its DriverEntityValueType. toValue hands off to toObjectValue
 * and toDictionaryValue on the way out, and fromValue hands off to fromDictionary,
 * fromDictionaryValue and toNative on the way in, each recursing for nested members and items. Two
 * static caches, guarded by locks, hold per-type member lists and enum wire-id maps for the life
 * of the process, and an optional EntityTypeLookup lets registered type definitions steer enum
 * spelling and subtype serialisation.
 */
namespace SOLNOTEC.SDK
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Crestron.DeviceDrivers.EntityModel.Data;
    using Crestron.DeviceDrivers.SDK.EntityModel;
    using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;
    using SOLNOTEC.BaseClass;

    public static class SOLNOTECEntityConvert
    {
        /// <summary>
        /// Per-type member list that members builds once and then reuses. It is keyed by the Type,
        /// guarded by _cacheSync, and entries are never removed.
        /// </summary>
        private static readonly Dictionary<Type, List<KeyValuePair<string, MemberInfo>>> _memberCache = new Dictionary<Type, List<KeyValuePair<string, MemberInfo>>>();
        /// <summary>
        /// Lock for _memberCache only; wireValue locks _wireCache on the dictionary itself.
        /// </summary>
        private static readonly object _cacheSync = new object();
        /// <summary>
        /// Per-enum-type map from member name to its explicit SOLNOTECApiAttribute id. Members
        /// without an id are absent from the map, so wireValue returns null for them.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<string, string>> _wireCache = new Dictionary<Type, Dictionary<string, string>>();

        #region Naming

        /// <summary>
        /// Lowers only the first character, using invariant culture, and keeps the rest as is:
        /// "PowerOn" becomes "powerOn" and "ID" becomes "iD". Null and empty strings come back
        /// unchanged.
        /// </summary>
        public static string camelCase(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            return char.ToLowerInvariant(name[0]) + name.Substring(1);
        }

        /// <summary>The wire identity of a type: its EntityData id, falling back to its name.</summary>
        public static string typeId(Type type)
        {
            // The EntityDataTypeAttribute id is checked first, so a type carrying both attributes
            // uses that one. An empty id on either attribute falls through to the next source.
            var edt = System.Attribute.GetCustomAttribute(type, typeof(EntityDataTypeAttribute)) as EntityDataTypeAttribute;
            if (!string.IsNullOrEmpty(edt?.Id))
            {
                return edt.Id;
            }

            var api = System.Attribute.GetCustomAttribute(type, typeof(SOLNOTECApiAttribute)) as SOLNOTECApiAttribute;
            if (!string.IsNullOrEmpty(api?.Id))
            {
                return api.Id;
            }

            return type.Name;
        }

        /// <summary>The explicit wire string behind a wire-stable enum member, or null when none is declared.</summary>
        public static string wireValue(Type type, string name)
        {
            // A null type or name returns null rather than throwing, so callers treat it as no
            // declared wire id.
            if (type == null || name == null)
            {
                return null;
            }

            Dictionary<string, string> map;
            // A type's map is built once while the lock is held, from its public static fields,
            // which for an enum are its members. Later calls find it already stored.
            lock (_wireCache)
            {
                if (!_wireCache.TryGetValue(type, out map))
                {
                    map = new Dictionary<string, string>();
                    foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        var api = System.Attribute.GetCustomAttribute(field, typeof(SOLNOTECApiAttribute)) as SOLNOTECApiAttribute;
                        if (!string.IsNullOrEmpty(api?.Id))
                        {
                            map[field.Name] = api.Id;
                        }
                    }

                    _wireCache[type] = map;
                }
            }

            // The map is read outside the lock; once stored it is not modified again.
            string wire;
            return map.TryGetValue(name, out wire) ? wire : null;
        }

        public static string memberId(MemberInfo member)
        {
            // An explicit EntityValueAttribute id is used verbatim; otherwise the CLR name is
            // camelCased, so a property "Volume" travels as "volume".
            var edm = System.Attribute.GetCustomAttribute(member, typeof(EntityValueAttribute)) as EntityValueAttribute;
            if (!string.IsNullOrEmpty(edm?.Id))
            {
                return edm.Id;
            }

            return camelCase(member.Name);
        }

        /// <summary>
        /// An enum's EntityData2 enum-value identifier. An explicit <see cref="EntityValueAttribute"/>
        /// id wins; otherwise <paramref name="lookup"/> maps the value to its (case-canonicalised)
        /// entry; otherwise the value is camelCased per the server vocabulary rule.
        /// </summary>
        public static string enumValue(object value, EntityTypeLookup lookup = null)
        {
            // For a defined enum value, ToString gives the member name used by every lookup below.
            string name = value.ToString();

            // A wire-stable enum names its public value explicitly; that wins over the
            // metadata-driven case canonicalisation below, which only covers plain enums.
            string wire = wireValue(value.GetType(), name);
            if (wire != null)
            {
                return wire;
            }

            // The enum's registered definition, found by its typeId, lists its allowed values. A
            // case-insensitive match returns the definition's own spelling. Trace: member Hdmi
            // with definition value "HDMI" gives "HDMI"; without a lookup or a match it gives
            // camelCase's "hdmi".
            EntityTypeInstance enumDef = find(lookup, typeId(value.GetType()));
            DriverEntityAvailableValue match = enumDef?.Definition?.AvailableValues?
                .FirstOrDefault(a => string.Equals(a.Value, name, StringComparison.OrdinalIgnoreCase));

            return match != null ? match.Value : camelCase(name);
        }

        #endregion

        #region CLR-type classification

        /// <summary>
        /// Covers the eight integral CLR types. char is not among them, so toValue sends a char as
        /// invariant text.
        /// </summary>
        public static bool isInteger(Type t)
        {
            return t == typeof(long) || t == typeof(int) || t == typeof(short) || t == typeof(byte)
                   || t == typeof(ulong) || t == typeof(uint) || t == typeof(ushort) || t == typeof(sbyte);
        }

        public static bool isNumber(Type t)
        {
            return t == typeof(double) || t == typeof(float) || t == typeof(decimal);
        }

        /// <summary>The element type of an array or generic collection (List&lt;T&gt;, IEnumerable&lt;T&gt; ...), or null.</summary>
        public static Type itemType(Type t)
        {
            // Strings and dictionaries implement IEnumerable but must not count as lists, so they
            // are excluded before any interface search; a string would otherwise yield char.
            if (t == null || t == typeof(string) || isDictionary(t))
            {
                return null;
            }

            if (t.IsArray)
            {
                return t.GetElementType();
            }

            // GetInterfaces on the IEnumerable<T> interface type does not include itself, hence
            // this direct check.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                return t.GetGenericArguments()[0];
            }

            // For any other type, the first generic IEnumerable<> interface found gives the item
            // type; List<int> yields int. A type implementing several IEnumerable<> uses whichever
            // one GetInterfaces returns first.
            var enumerable = t.GetInterfaces().FirstOrDefault(i =>
                i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable?.GetGenericArguments()[0];
        }

        /// <summary>True for string+value collections: Dictionary&lt;string,T&gt; and friends.</summary>
        public static bool isDictionary(Type t)
        {
            if (t == null)
            {
                return false;
            }

            // Non-generic IDictionary accepts maps with any key type, such as Hashtable or
            // Dictionary<int,T>, not only string keys.
            if (typeof(IDictionary).IsAssignableFrom(t))
            {
                return true;
            }

            return keyValueType(t) != null;
        }

        /// <summary>The value type of a string-keyed IReadOnlyDictionary&lt;string,T&gt;, or null.</summary>
        public static Type keyValueType(Type t)
        {
            if (t == null)
            {
                return null;
            }

            // The type itself is included so that an IReadOnlyDictionary<string,T> interface type
            // is recognised. Only string keys count, so a read-only map keyed by int gives null.
            var dict = new[] { t }.Concat(t.GetInterfaces()).Where(i =>
                    i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IReadOnlyDictionary<,>)
                    && i.GetGenericArguments()[0] == typeof(string))
                .FirstOrDefault();
            return dict?.GetGenericArguments()[1];
        }

        /// <summary>True for EntityData2-object-structured types (DataItem2/Collection2 subclasses).</summary>
        public static bool isObject(Type t)
        {
            // Exclusions run in order, and any class or struct that survives them all counts as an
            // object.
            if (t == null || t == typeof(string) || t == typeof(object) || t.IsPrimitive || t.IsEnum)
            {
                return false;
            }

            if (isDictionary(t))
            {
                return false;
            }

            // decimal is not primitive, so it is excluded here; anything with an item type is a
            // list, not an object.
            if (isNumber(t) || itemType(t) != null)
            {
                return false;
            }

            if (t == typeof(SOLNOTECRange))
            {
                return false; // flat (min, max)
            }

            // Framework structs such as DateTime, Guid or TimeSpan are excluded by namespace. The
            // prefix test also excludes any namespace that merely begins with "System".
            if (t.Namespace != null && t.Namespace.StartsWith("System"))
            {
                return false;
            }

            // Interfaces are neither class nor value type and give false; abstract classes give
            // true.
            return t.IsClass || t.IsValueType;
        }

        /// <summary>Maps a CLR member type to the wire-level DriverEntityValueType and its type references.</summary>
        public static void describe(Type type, out DriverEntityValueType valueType, out DriverEntityValueType itemValueType, out string typeRef, out string itemTypeRef)
        {
            // Nullable<T> is described as its underlying T, so int? and int both give Integer.
            Type effective = Nullable.GetUnderlyingType(type) ?? type;

            // A type that matches no branch, such as DateTime, stays Unknown with no type
            // references.
            valueType = DriverEntityValueType.Unknown;
            itemValueType = DriverEntityValueType.Unknown;
            typeRef = null;
            itemTypeRef = null;

            // Branches are tried in order. The SDK range and available-value types come before the
            // final object test, which would otherwise classify them as Object.
            if (effective == typeof(string))
            {
                valueType = DriverEntityValueType.String;
            }
            else if (effective == typeof(bool))
            {
                valueType = DriverEntityValueType.Boolean;
            }
            else if (isInteger(effective))
            {
                valueType = DriverEntityValueType.Integer;
            }
            else if (isNumber(effective))
            {
                valueType = DriverEntityValueType.DecimalNumber;
            }
            else if (effective == typeof(DriverEntityValueRange) || effective == typeof(SOLNOTECRange))
            {
                valueType = DriverEntityValueType.AbsoluteRange;
            }
            else if (effective == typeof(DriverEntityValueRelativeRange))
            {
                valueType = DriverEntityValueType.RelativeRange;
            }
            else if (effective == typeof(DriverEntityAvailableValue))
            {
                valueType = DriverEntityValueType.AvailableValue;
            }
            else if (effective.IsEnum)
            {
                valueType = DriverEntityValueType.String;
                // An enum travels as a string, but typeRef records its type id so its allowed
                // values can be resolved.
                typeRef = typeId(effective);
            }
            else if (isDictionary(effective))
            {
                valueType = DriverEntityValueType.Object;
                // The item description comes from the value type of a string-keyed read-only map.
                // Trace: Dictionary<string,int> gives Object with item Integer, while Hashtable or
                // object values leave the item Unknown.
                Type kv = keyValueType(effective);
                if (kv != null && kv != typeof(object))
                {
                    // Only the item's own value type and reference are kept, and its nested item
                    // description is discarded, so List<List<int>> reports List with item List.
                    describe(kv, out itemValueType, out _, out itemTypeRef, out _);
                }
            }
            else if (itemType(effective) != null)
            {
                valueType = DriverEntityValueType.List;
                describe(itemType(effective), out itemValueType, out _, out itemTypeRef, out _);
            }
            else if (isObject(effective))
            {
                valueType = DriverEntityValueType.Object;
                typeRef = typeId(effective);
            }
        }

        /// <summary>The EntityData2-visible public fields and properties of a structured type, each with its wire name.</summary>
        public static List<KeyValuePair<string, MemberInfo>> members(Type type)
        {
            // The whole lookup-and-build runs under the lock, so concurrent first calls for one
            // type build its list only once.
            lock (_cacheSync)
            {
                List<KeyValuePair<string, MemberInfo>> cached;
                if (_memberCache.TryGetValue(type, out cached))
                {
                    return cached;
                }

                // A type's members are its [EntityValue]-annotated fields and properties,
                // less those carrying [NonEntityData]. A type that annotates no
                // members at all (a plain value type) exposes its public properties instead.
                const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
                List<MemberInfo> raw = type.GetProperties(flags).Cast<MemberInfo>()
                    .Concat(type.GetFields(flags))
                    .Where(m => System.Attribute.IsDefined(m, typeof(EntityValueAttribute))
                                && !System.Attribute.IsDefined(m, typeof(NonEntityDataAttribute)))
                    .ToList();

                // The fallback uses only public, readable, writable, non-indexed properties;
                // fields are never picked up this way.
                if (raw.Count == 0)
                {
                    raw = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Where(p => p.CanRead && p.CanWrite
                                    && p.GetIndexParameters().Length == 0
                                    && System.Attribute.GetCustomAttribute(p, typeof(NonEntityDataAttribute)) == null)
                        .Cast<MemberInfo>()
                        .ToList();
                }

                // Each member's wire name comes from memberId. Two members yielding the same id
                // both stay in the list.
                var list = raw.Select(m => new KeyValuePair<string, MemberInfo>(memberId(m), m)).ToList();
                // The cached list itself is returned to every caller, so callers must not modify
                // it.
                _memberCache[type] = list;
                return list;
            }
        }

        public static Type memberType(MemberInfo member)
        {
            var prop = member as PropertyInfo;
            // Anything that is not a property is cast to FieldInfo; members only yields properties
            // and fields, so the cast holds for its output.
            return prop != null ? prop.PropertyType : ((FieldInfo)member).FieldType;
        }

        private static object get(MemberInfo member, object target)
        {
            var prop = member as PropertyInfo;
            return prop != null ? prop.GetValue(target) : ((FieldInfo)member).GetValue(target);
        }

        private static void set(MemberInfo member, object target, object value)
        {
            var prop = member as PropertyInfo;
            if (prop != null)
            {
                // a get-only auto-property has no setter: reach its backing field
                MethodInfo setter = prop.GetSetMethod(true);
                if (setter != null)
                {
                    setter.Invoke(target, new[] { value });
                    return;
                }

                // The field name follows the C# auto-property backing-field naming pattern and is
                // searched on the declaring type, so it is found even when the member was obtained
                // from a subclass.
                FieldInfo backing = prop.DeclaringType?.GetField("<" + member.Name + ">k__BackingField",
                    BindingFlags.NonPublic | BindingFlags.Instance);
                backing?.SetValue(target, value);
            }
            else
            {
                ((FieldInfo)member).SetValue(target, value);
            }
        }

        private static object newInstance(Type type)
        {
            // A value type always has a default instance, so Activator needs no constructor
            // lookup.
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }

            // A parameterless constructor of any visibility is preferred. Without one, an
            // uninitialised instance is created with every field zero or null and no initialisers
            // run, and fromDictionary then fills only the members present in its input.
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
        }

        #endregion

        #region CLR -> native

        public static DriverEntityValueRange toRange(SOLNOTECRange r)
        {
            if (r == null)
            {
                // A null range becomes an empty SDK range rather than null.
                return new DriverEntityValueRange();
            }

            // A step of zero or below is sent as no step, and fromRange maps a missing step back
            // to 0. Trace: step 0.5 round-trips as 0.5, while step -1 is sent as null and returns
            // as 0.
            return new DriverEntityValueRange(r.min, r.max, r.step > 0 ? (double?)r.step : null);
        }

        public static SOLNOTECRange fromRange(DriverEntityValueRange r)
        {
            // A null range yields min, max and step all 0.
            return new SOLNOTECRange { min = r?.Minimum ?? 0, max = r?.Maximum ?? 0, step = r?.StepSize ?? 0 };
        }

        /// <summary>Resolves a known EntityData type definition by id against the caller's lookup; null if unavailable.</summary>
        public static EntityTypeInstance find(EntityTypeLookup lookup, string id)
        {
            // A missing lookup, an empty id, or any exception from the lookup gives null, so
            // callers fall back to reflection or camelCase instead of failing.
            if (lookup == null || string.IsNullOrEmpty(id))
            {
                return null;
            }

            try
            {
                return lookup(id);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static EntityTypeLookup lookupFor(ICPLLCOwner owner)
        {
            // Binds owner.Base.getTypeInstance as the lookup delegate; a null owner or Base gives
            // no lookup.
            return owner?.Base == null ? null : new EntityTypeLookup(owner.Base.getTypeInstance);
        }

        /// <summary>Converts a CLR value to its wire-level DriverEntityValue.</summary>
        public static DriverEntityValue toValue(object value, EntityTypeLookup lookup = null)
        {
            if (value == null)
            {
                return new DriverEntityValue();
            }

            // An existing wire value passes through unchanged, so already-converted values can be
            // nested.
            if (value is DriverEntityValue)
            {
                return (DriverEntityValue)value;
            }

            // The order of tests matters: string comes before the IEnumerable branch, because a
            // string enumerates chars, and the SDK range types come before the object path.
            if (value is string)
            {
                return new DriverEntityValue((string)value);
            }

            if (value is bool)
            {
                return new DriverEntityValue((bool)value);
            }

            if (value is DriverEntityValueRange)
            {
                return new DriverEntityValue((DriverEntityValueRange)value);
            }

            if (value is DriverEntityAvailableValue)
            {
                return new DriverEntityValue((DriverEntityAvailableValue)value);
            }

            if (value is SOLNOTECRange)
            {
                return new DriverEntityValue(toRange((SOLNOTECRange)value));
            }

            Type t = value.GetType();

            // Enums travel as text through enumValue, never as their numeric value.
            if (t.IsEnum)
            {
                return new DriverEntityValue(enumValue(value, lookup));
            }

            if (isInteger(t))
            {
                // Every integral type widens to long. A ulong above long.MaxValue makes
                // Convert.ToInt64 throw OverflowException.
                return new DriverEntityValue(Convert.ToInt64(value));
            }

            if (isNumber(t))
            {
                return new DriverEntityValue(Convert.ToDouble(value));
            }

            // Dictionaries are checked before the IEnumerable branch because they are enumerable
            // too and would otherwise travel unkeyed.
            if (isDictionary(t))
            {
                return toDictionaryValue(value, lookup);
            }

            // Null items are kept, each becoming an empty DriverEntityValue, so item positions are
            // preserved.
            if (value is IEnumerable enumerable)
            {
                // Collections travel as unkeyed Collection2 items.
                var items = new List<DriverEntityValue>();
                foreach (object item in enumerable)
                {
                    items.Add(toValue(item, lookup));
                }

                return new DriverEntityValue(items.ToArray());
            }

            // a concrete subtype (e.g. CableConfig) may carry its own wire identity;
            // let that type serialise itself — its EntityTypeInstance's hard-coded
            // identity would otherwise point every subtype at its supertype
            EntityTypeInstance typed = find(lookup, typeId(t));
            // A registered definition takes over only when it is not a CPLLCSDKEntityTypeInstance
            // and names a CorrespondingType; otherwise the reflection path below serialises the
            // object.
            if (typed != null && !(typed is CPLLCSDKEntityTypeInstance) && typed.CorrespondingType != null)
            {
                return typed.ToValue(value, lookup);
            }

            // A framework struct such as a date, guid or char is not object-structured and
            // travels as its invariant text.
            return isObject(t) ? toObjectValue(value, t, lookup) : new DriverEntityValue(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>Serialises a structured object by reflecting its entity members.</summary>
        public static DriverEntityValue toObjectValue(object value, Type type, EntityTypeLookup lookup = null)
        {
            // A null value or type gives an empty wire value.
            if (value == null || type == null)
            {
                return new DriverEntityValue();
            }

            // a type that is not object-structured serialises as a plain value
            if (!isObject(type))
            {
                // toValue reaches toObjectValue only for object-structured types, so this branch
                // does not lead back here.
                return toValue(value, lookup);
            }

            var entries = new List<KeyValuePair<string, DriverEntityValue>>();
            foreach (var member in members(type))
            {
                object memberValue = get(member.Value, value);
                // A member holding null is left out entirely rather than sent as an empty value;
                // on the way back fromDictionary finds no entry and leaves that member at its
                // constructed default.
                if (memberValue == null)
                {
                    continue;
                }

                entries.Add(new KeyValuePair<string, DriverEntityValue>(member.Key, toValue(memberValue, lookup)));
            }

            return new DriverEntityValue(entries.ToArray());
        }

        /// <summary>
        /// Serialises a key-value collection: a dictionary, or a collection of
        /// Collection2([Key("name")] value) items — both travel as keyed Collection2.
        /// </summary>
        public static DriverEntityValue toDictionaryValue(object value, EntityTypeLookup lookup = null)
        {
            if (value == null)
            {
                return new DriverEntityValue();
            }

            var entries = new List<KeyValuePair<string, DriverEntityValue>>();
            // Keys become strings through Convert.ToString, so an int key 5 travels as "5".
            // Entries with null values are skipped.
            if (value is IDictionary dictionary)
            {
                foreach (DictionaryEntry entry in dictionary)
                {
                    if (entry.Value != null)
                    {
                        entries.Add(new KeyValuePair<string, DriverEntityValue>(Convert.ToString(entry.Key), toValue(entry.Value, lookup)));
                    }
                }
            }
            else
            {
                // each item exposes its key/value pair as Key and Value properties
                foreach (object item in (IEnumerable)value)
                {
                    // Each item must expose readable Key and Value properties, with Key a string,
                    // as KeyValuePair<string,T> from an IReadOnlyDictionary<string,T> does. Items
                    // with a null value are skipped.
                    Type itemType = item.GetType();
                    string key = (string)itemType.GetProperty("Key").GetValue(item);
                    object itemValue = itemType.GetProperty("Value").GetValue(item);
                    if (itemValue != null)
                    {
                        entries.Add(new KeyValuePair<string, DriverEntityValue>(key, toValue(itemValue, lookup)));
                    }
                }
            }

            return new DriverEntityValue(entries.ToArray());
        }

        #endregion

        #region Native -> CLR

        /// <summary>Converts a wire-level value into the requested CLR type.</summary>
        public static T fromValue<T>(DriverEntityValue value, EntityTypeLookup lookup = null)
        {
            object result = fromValue(value, typeof(T), lookup);
            // A null result, such as an unreadable list or object, becomes default(T), so a
            // value-type T gets its zero value instead of a cast failure.
            return result == null ? default(T) : (T)result;
        }

        /// <summary>Converts a wire-level value into an instance of the given CLR type.</summary>
        public static object fromValue(DriverEntityValue value, Type type, EntityTypeLookup lookup = null)
        {
            // A DriverEntityValue target gets the input untouched, and an object target gets the
            // schema-less toNative conversion.
            if (type == typeof(DriverEntityValue))
            {
                return value;
            }

            if (type == typeof(object))
            {
                return toNative(value);
            }

            // Nullable is unwrapped for matching, but defaultFor receives the original type. When
            // nothing can be read, int? yields null and int yields 0.
            Type t = Nullable.GetUnderlyingType(type) ?? type;

            if (isDictionary(t))
            {
                return fromDictionaryValue(value, t, lookup);
            }

            if (t == typeof(string))
            {
                string s = null;
                // A wire value that is not readable as a string gives null; no conversion is
                // attempted.
                return value.TryGetValue(ref s) ? s : null;
            }

            if (t == typeof(bool))
            {
                bool b = false;
                return value.TryGetValue(ref b) ? (object)b : defaultFor(type);
            }

            if (t.IsEnum)
            {
                string name = null;
                // A missing or empty name falls back to the type's default.
                if (!value.TryGetValue(ref name) || string.IsNullOrEmpty(name))
                {
                    return defaultFor(type);
                }

                // An explicit wire id from SOLNOTECApiAttribute matches its member first. Otherwise
                // enum names match without regard to case, because enumValue may have camelCased
                // them on the way out.
                string[] names = Enum.GetNames(t);
                // Explicit wire ids are compared exactly and tried first. Failing that, names
                // match ignoring case. Trace: "hdmi" matches member Hdmi, and so does a definition
                // spelling "HDMI" returned by enumValue.
                string match = names.FirstOrDefault(n => wireValue(t, n) == name)
                               ?? names.FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
                // With no match, a non-nullable enum gets its zero value and a nullable enum gets
                // null.
                return match != null ? Enum.Parse(t, match) : defaultFor(type);
            }

            if (isInteger(t) || isNumber(t))
            {
                long l = 0;
                // An integer read is tried before a double read. Converting a double to an
                // integral type rounds to the nearest even value, so 2.5 gives 2 and 3.5 gives 4;
                // a value out of range throws OverflowException.
                if (value.TryGetValue(ref l))
                {
                    return Convert.ChangeType(l, t);
                }

                double d = 0;
                if (value.TryGetValue(ref d))
                {
                    return Convert.ChangeType(d, t);
                }

                return defaultFor(type);
            }

            if (t == typeof(DriverEntityValueRange))
            {
                DriverEntityValueRange r = null;
                return value.TryGetValue(ref r) ? (object)r : null;
            }

            if (t == typeof(SOLNOTECRange))
            {
                DriverEntityValueRange r = null;
                // The SDK range becomes a SOLNOTECRange, with a missing step becoming 0.
                return value.TryGetValue(ref r) ? fromRange(r) : null;
            }

            if (t == typeof(DriverEntityAvailableValue))
            {
                DriverEntityAvailableValue a = null;
                return value.TryGetValue(ref a) ? (object)a : null;
            }

            Type collectionItem = itemType(t);
            if (collectionItem != null)
            {
                // collections travel as unkeyed Collection2 items
                DriverEntityValueList list = null;
                // A value that is not a list yields null, not an empty collection.
                if (!value.TryGetValue(ref list) || list == null)
                {
                    return null;
                }

                // Items are gathered into a List of the item type first, each converted
                // recursively; an item that cannot be read enters as null or its type's default.
                var instance = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(collectionItem));
                foreach (DriverEntityValue item in list)
                {
                    instance.Add(fromValue(item, collectionItem, lookup));
                }

                // Interface targets such as IEnumerable<T> or IReadOnlyList<T> accept the gathered
                // List<T> itself. Any other target needs a constructor that takes it, or
                // Activator.CreateInstance throws MissingMethodException.
                if (!t.IsArray)
                {
                    // A target that a List<T> cannot be assigned to, such as a HashSet<T>, is
                    // built from the gathered items.
                    return t.IsAssignableFrom(instance.GetType()) ? instance : Activator.CreateInstance(t, instance);
                }

                // An array target is copied out at the exact item count.
                Array arrayInstance = Array.CreateInstance(collectionItem, instance.Count);
                instance.CopyTo(arrayInstance, 0);
                return arrayInstance;
            }

            if (isObject(t))
            {
                DriverEntityValueDictionary dictionary = null;
                // An object must arrive as a keyed dictionary; anything else gives null.
                if (!value.TryGetValue(ref dictionary) || dictionary == null)
                {
                    return null;
                }

                return fromDictionary(dictionary, t, lookup);
            }

            // Any other type, including framework structs such as DateTime or Guid and char, which
            // toValue sends as text, returns null here.
            return null;
        }

        /// <summary>Builds a structured object from a keyed entry map, reflecting its entity members.</summary>
        public static object fromDictionary(IDictionary<string, DriverEntityValue> entries, Type type, EntityTypeLookup lookup = null)
        {
            // For a struct the instance is boxed, so the reflective sets below change that box,
            // and the box is what gets returned.
            object instance = newInstance(type);
            foreach (var member in members(type))
            {
                // Entries are matched by the exact wire name from memberId, and input entries with
                // no matching member are ignored.
                if (!entries.TryGetValue(member.Key, out DriverEntityValue value))
                {
                    continue; // tolerant parser: unknown / missing members default
                }

                set(member.Value, instance, fromValue(value, memberType(member.Value), lookup));
            }

            return instance;
        }

        /// <summary>Materialises a keyed wire dictionary into a CLR collection.</summary>
        public static object fromDictionaryValue(DriverEntityValue value, Type type, EntityTypeLookup lookup = null)
        {
            DriverEntityValueDictionary dictionary = null;
            // A value that is not a keyed dictionary gives null.
            if (!value.TryGetValue(ref dictionary) || dictionary == null)
            {
                return null;
            }

            // A plain IDictionary target with no string-keyed read-only interface, such as
            // Hashtable, receives object values through toNative.
            Type kv = keyValueType(type) ?? typeof(object);
            // Interface and abstract targets are replaced by Dictionary<string,kv>;
            // IReadOnlyDictionary<string,int> becomes Dictionary<string,int>. A concrete target
            // must have a public parameterless constructor and implement IDictionary, or creation
            // or the cast throws.
            Type dictType = type.IsInterface || type.IsAbstract ? typeof(Dictionary<,>).MakeGenericType(typeof(string), kv) : type;
            var map = (IDictionary)Activator.CreateInstance(dictType);
            foreach (KeyValuePair<string, DriverEntityValue> entry in dictionary)
            {
                // Indexer assignment means that a repeated key keeps its last value.
                map[entry.Key] = fromValue(entry.Value, kv, lookup);
            }

            return map;
        }

        /// <summary>Converts a wire-level DriverEntityValue into a schema-less native .NET value.</summary>
        public static object toNative(DriverEntityValue value)
        {
            // Shapes are tried in a fixed order: string, bool, long, double, dictionary, list,
            // then range. The first read that succeeds decides the CLR type returned.
            string s = null;
            if (value.TryGetValue(ref s))
            {
                return s;
            }

            bool b = false;
            if (value.TryGetValue(ref b))
            {
                return b;
            }

            long l = 0;
            if (value.TryGetValue(ref l))
            {
                return l;
            }

            double d = 0;
            if (value.TryGetValue(ref d))
            {
                return d;
            }

            DriverEntityValueDictionary dictionary = null;
            if (value.TryGetValue(ref dictionary) && dictionary != null)
            {
                // Nested maps and lists recurse into Dictionary<string,object> and List<object>.
                var map = new Dictionary<string, object>();
                foreach (KeyValuePair<string, DriverEntityValue> entry in dictionary)
                {
                    map[entry.Key] = toNative(entry.Value);
                }

                return map;
            }

            DriverEntityValueList list = null;
            if (value.TryGetValue(ref list) && list != null)
            {
                var items = new List<object>();
                foreach (DriverEntityValue item in list)
                {
                    items.Add(toNative(item));
                }

                return items;
            }

            DriverEntityValueRange r = null;
            if (value.TryGetValue(ref r))
            {
                return r;
            }

            // A value that none of these reads accepts gives null.
            return null;
        }

        private static object defaultFor(Type type)
        {
            // A non-nullable value type gets its zero default, such as false, 0 or the enum's zero
            // value. Nullable and reference types get null.
            if (type.IsValueType && Nullable.GetUnderlyingType(type) == null)
            {
                return Activator.CreateInstance(type); // non-nullable value type: its default
            }

            return null;
        }

        #endregion
    }
}
