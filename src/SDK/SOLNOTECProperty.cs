namespace SOLNOTEC.SDK
{
    using System;
    using System.Collections.Generic;
    using Crestron.DeviceDrivers.EntityModel.Data;
    using Crestron.DeviceDrivers.SDK.EntityModel;

    /// <summary>
    /// Defines the entity property value type.
    /// </summary>
    /// <typeparam name="T">The type.</typeparam>
    public class SOLNOTECProperty<T> : ICPLLCProperty<T>, ICPLLCProperty
    {
        /// <summary>
        /// The owner of this property.
        /// </summary>
        internal ICPLLCOwner Owner;

        internal ReflectedAttributeDriverEntity Entity;
        internal DelegatePropertyInstance _prop;
        internal Action<string> _console;

        internal SOLNOTECProperty<DriverEntityValueRange> rangeProperty;

        /// <summary>
        /// Is this property instance tracked (for event purposes)
        /// </summary>
        internal bool Tracking = false;

        /// <summary>
        /// Gets or sets the handler invoked to log messages to the console.
        /// </summary>
        public Action<string> onConsole
        {
            get
            {
                // The console handler is returned unless an owner exists and is not testing.
                // Tracking at link time depends on this getter.
                if (Owner?.isTesting == false)
                    return null;

                return _console;
            }
            set { _console = value; }
        }

        /// <summary>
        /// An action invoked when an exception occurs.
        /// </summary>
        public Action<string, Exception> onException;

        /// <summary>
        /// Initializes a new instance of the <see cref="SOLNOTECProperty{T}" /> class.
        /// </summary>
        public SOLNOTECProperty()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SOLNOTECProperty{T}" /> class.
        /// </summary>
        /// <param name="owner">The entity that manages the event.</param>
        /// <param name="name">The name of the entity. This value must be unique to the driver instance.</param>
        /// <param name="range">Optional range for a property defined by a start value, an end value and a step value.</param>
        /// <param name="avail">Optional list of values for a property.</param>
        /// <param name="units">An optional 'units' value.</param>
        /// <param name="typeref">An optional type reference (e.g. "Room linked")</param>
        /// <param name="hasLogicFeedback">Indicates whether the property can be programmatically modified via a command-line command. <b>true</b> indicates that the property can be modified via a command-line command.</param>
        /// <param name="hasUi">Indicates whether the property is exposed to control system-esque interfaces. <b>true</b> indicates that the property is exposed to control system-esque interfaces.</param>
        /// <param name="refresh">Indicates whether the system should attempt to refresh the value of the property on a regular basis. <b>true</b> indicates that the property value will be refreshed by a background system thread on a regular basis.</param>
        /// <param name="itemTypeRef">An optional type reference to the item value for the property (for example, "Room linked")</param>
        /// <param name="tolerance">The relative range property.</param>
        /// <param name="unitsProperty">The units property.</param>
        /// <param name="fixedRange">A range used when no range property value is available.</param>
        public SOLNOTECProperty(ICPLLCOwner owner, string name, string range = null, string avail = null, string units = null,
            string typeref = null, bool hasLogicFeedback = false, bool hasUi = true, bool refresh = false, string itemTypeRef = null, string tolerance = null, string unitsProperty = null, DriverEntityValueRange fixedRange = null)
        {
            // All options are passed straight to the full private Link, including the relative
            // range, units property and fixed range.
            Link(owner, name, range, avail, units, typeref, hasLogicFeedback, hasUi, refresh, itemTypeRef, tolerance, unitsProperty, fixedRange);
        }

        /// <summary>
        /// The name of this signal instance determined by the property 'Value'
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The value metadata to be consumed by the other driver libray components
        /// </summary>
        internal PropertyTypes PropertyTypeRef;

        /// <summary>
        /// A locally recorded result of the type of property determined via reflection
        /// </summary>
        protected T value;

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return "[" + PropertyTypeRef + " -- " + value + "]";
        }

        /// <summary>
        /// Perform a link that allows command-line property commands to be used.
        /// </summary>
        /// <param name="owner">The entity that manages the event.</param>
        /// <param name="name">The name of the entity. This value must be unique to the driver instance.</param>
        /// <param name="range">Optional range for a property defined by a start value, an end value and a step value.</param>
        /// <param name="avail">Optional list of values for a property.</param>
        /// <param name="units">An optional 'units' value.</param>
        /// <param name="typeref">An optional type reference (e.g. "Room linked")</param>
        /// <param name="prog">Indicates whether the property can be programmatically modified via a command-line command. <b>true</b> indicates that the property can be modified via a command-line command.</param>
        /// <param name="ui">Indicates whether the property is exposed to control system-esque interfaces. <b>true</b> indicates that the property is exposed to control system-esque interfaces.</param>
        /// <param name="refresh">Indicates whether the system should attempt to refresh the value of the property on a regular basis. <b>true</b> indicates that the property value will be refreshed by a background system thread on a regular basis.</param>
        /// <param name="itemTypeRef">An optional type reference to the item value for the property (for example, "Room linked")</param>
        public void Link(ICPLLCOwner owner, string name, string range = null, string avail = null, string units = null,
            string typeref = null, bool prog = false, bool ui = true, bool refresh = false, string itemTypeRef = null)
        {
            // The public overload has no way to supply relativeRange, unitsProperty or fixedRange,
            // so all three are always null here.
            Link(owner, name, range, avail, units, typeref, prog, ui, refresh, itemTypeRef, null, null, null);
        }

        /// <summary>
        /// Performs actual linking of the property with the driver framework.
        /// </summary>
        /// <param name="owner">The entity that manages the event.</param>
        /// <param name="name">The name of the entity. This value must be unique to the driver instance.</param>
        /// <param name="range">Optional range for a property defined by a start value, an end value and a step value.</param>
        /// <param name="avail">Optional list of values for a property.</param>
        /// <param name="units">An optional 'units' value.</param>
        /// <param name="typeref">An optional type reference (e.g. "Room linked")</param>
        /// <param name="prog">Indicates whether the property can be programmatically modified via a command-line command.</param>
        /// <param name="ui">Indicates whether the property is exposed to control system-esque interfaces.</param>
        /// <param name="refresh">Indicates whether the system should attempt to refresh the value of the property on a regular basis.</param>
        /// <param name="itemTypeRef">An optional type reference to the item value for the property (for example, "Room linked")</param>
        /// <param name="relativeRange">The relative range.</param>
        /// <param name="unitsProperty">The units property.</param>
        /// <param name="fixedRange">A range used when no range property value is available.</param>
        private void Link(ICPLLCOwner owner, string name, string range, string avail, string units,
            string typeref, bool prog, bool ui, bool refresh, string itemTypeRef, string relativeRange, string unitsProperty, DriverEntityValueRange fixedRange)
        {
            try
            {
                onConsole?.Invoke("Registering for " + name + " property for command-line control.");

                Owner = owner;
                this.Name = name;


                if (Owner != null)
                {
                    Entity = Owner.Entity;
                }

                typeRef = typeref;
                this.itemTypeRef = itemTypeRef;

                // Tracking is fixed at link time according to whether a console handler is visible
                // then. Setting onConsole later does not change it.
                Tracking = onConsole != null;

                // Everything below depends on this classification of T. Types that map to no case
                // in the switch leave the value type as Null.
                PropertyTypeRef = SOLNOTECGetType.getPropertyType<T>();

                onConsole?.Invoke(string.Format("Mapped {0} to property type {1}", name, PropertyTypeRef));

                //-- Declare the entity type and value type to the driver
                DriverEntityValueType entityValueType = DriverEntityValueType.Null;
                DriverEntityValueType itemValueType = DriverEntityValueType.Null;
                DriverEntityValueRange rangeValue = null;
                ICollection<DriverEntityAvailableValue> availValues = null;
                // Int16, Int32 and Int64 all map to Integer. Enums are declared as String.
                switch (PropertyTypeRef)
                {
                    case PropertyTypes.String:
                        entityValueType = DriverEntityValueType.String;
                        break;

                    case PropertyTypes.Double:
                        entityValueType = DriverEntityValueType.Number;
                        break;

                    case PropertyTypes.Int16:
                        entityValueType = DriverEntityValueType.Integer;
                        break;

                    case PropertyTypes.Int32:
                        entityValueType = DriverEntityValueType.Integer;
                        break;

                    case PropertyTypes.Int64:
                        entityValueType = DriverEntityValueType.Integer;
                        break;

                    case PropertyTypes.Boolean:
                        entityValueType = DriverEntityValueType.Boolean;
                        break;

                    case PropertyTypes.DriverEntityValueRange:
                        entityValueType = DriverEntityValueType.NumberRange;
                        break;

                    case PropertyTypes.DriverEntityValueRelativeRange:
                        entityValueType = DriverEntityValueType.RelativeRange;
                        break;
                    
                    case PropertyTypes.DriverEntityAvailableValue:
                        entityValueType = DriverEntityValueType.List;
                        itemValueType = DriverEntityValueType.AvailableValue;
                        break;

                    case PropertyTypes.Enum:
                        entityValueType = DriverEntityValueType.String;
                        break;

                    case PropertyTypes.Object:
                        entityValueType = DriverEntityValueType.Object;
                        break;

                    case PropertyTypes.Objects:
                        entityValueType = DriverEntityValueType.List;
                        break;
                }

                // Only enum, object and list types need a described type. Primitive types rely on
                // the switch alone.
                if (PropertyTypeRef == PropertyTypes.Enum || PropertyTypeRef == PropertyTypes.Object || PropertyTypeRef == PropertyTypes.Objects)
                {
                    SOLNOTECEntityConvert.describe(typeof(T), out DriverEntityValueType _, out DriverEntityValueType describedItemValueType, out string describedTypeRef, out string describedItemTypeRef);
                    if (Owner != null)
                    {
                        // A type definition is registered only when neither typeref nor
                        // itemTypeRef was given, so explicit references are assumed to already
                        // exist.
                        if (typeref == null && itemTypeRef == null)
                        {
                            SOLNOTECTypeDefinition.FromType(Owner, typeof(T));
                        }
                    }
                    // For lists and dictionaries the described type applies to the items. For a
                    // single object or enum it becomes the property's own type reference.
                    if (PropertyTypeRef == PropertyTypes.Objects || SOLNOTECEntityConvert.isDictionary(typeof(T)))
                    {
                        itemValueType = describedItemValueType;
                        itemTypeRef = itemTypeRef ?? describedItemTypeRef;
                    }
                    else
                    {
                        typeref = typeref ?? describedTypeRef;
                    }
                    // The fields are reassigned because the defaults above may have filled the
                    // locals, and getValue reports these fields.
                    typeRef = typeref;
                    this.itemTypeRef = itemTypeRef;
                }

                DriverEntityLocalizedString localizedName = new DriverEntityLocalizedString();

                if (Entity != null)
                {
                    // The range and available values are read once, from the entity's state at
                    // link time. Later changes to those properties do not update this definition.
                    if (!string.IsNullOrEmpty(range) && Entity.GetState().PropertyValues.ContainsKey(range))
                    {
                        var nodeValue = Entity.GetState().PropertyValues[range];
                        rangeValue = nodeValue.GetValueAs<DriverEntityValueRange>();
                    }
                    if (!string.IsNullOrEmpty(avail) && Entity.GetState().PropertyValues.ContainsKey(avail))
                    {
                        var nodeValue = Entity.GetState().PropertyValues[avail];
                        availValues = nodeValue.GetValueAsList<DriverEntityAvailableValue>();
                    }
                }

                // The fixed range is used only when no range value was found in the state,
                // including when range is null or empty.
                if(rangeValue == null)
                {
                    rangeValue = fixedRange;
                }

                // When a type reference is set, no inline type definition is built and the
                // property is described by reference alone. Range, units and available values then
                // reach the framework only through the named properties in the definition.
                DriverEntityTypeDefinition propType = (typeRef == null) ? new DriverEntityTypeDefinition(entityValueType, itemValueType, itemTypeRef, rangeValue, units, availValues, null) : null;

                DriverEntityPropertyDefinition definition = new DriverEntityPropertyDefinition(localizedName, typeRef, propType, range, relativeRange, unitsProperty, avail);

                // Metadata is omitted entirely when prog, ui and refresh are all false.
                DriverEntityPropertyMetadata metadata = prog || ui || refresh ? new DriverEntityPropertyMetadata(prog, ui, refresh) : null;

                _prop = new DelegatePropertyInstance(definition, metadata, getValue);

                // With no owner or entity, nothing is registered. The rest of the object works but
                // never notifies.
                Entity?.AddProperty(Entity, this.Name, _prop);
            }
            catch (Exception ex)
            {
                onException?.Invoke("Link Exception: " + name, ex);
            }
        }

        public T Value
        {
            // Neither the read nor the write takes a lock.
            get { return value; }
            set
            {
                try
                {
                    onConsole?.Invoke(string.Format("Set {0} property with value {1}", Name, value));

                    // The field is assigned before conversion, so if conversion throws, the new
                    // value is kept locally but no notification is sent. The exception goes to
                    // onException.
                    this.value = value;
                    // The same conversion is used here and in getValue, so the pushed value
                    // matches what a later read by the framework returns.
                    var val = SOLNOTECGetType.getDriverEntityValue<T>(Owner, PropertyTypeRef, this.value, Name, Tracking);

                    onConsole?.Invoke(string.Format("Set {0} notification value with value {1}", Name, val));

                    Entity?.NotifyPropertyChanged(Name, val);
                }
                catch (Exception ex)
                {
                    onException?.Invoke("Value Exception: " + Name, ex);
                }
            }
        }

        /// <summary>
        /// The fully qualified type ref promoted here after link so 'getVal' can be invoked properly
        /// </summary>
        protected string typeRef;

        /// <summary>
        /// The item type ref promoted here after link.
        /// </summary>
        protected string itemTypeRef;

        protected DriverEntityValue? getValue(object o, EntityTypeLookup l)
        {
            onConsole?.Invoke("Getting Value " + Name + " to property type metadata " + typeRef + " for " + itemTypeRef);
            // The framework-supplied object and lookup are ignored. The value is converted from
            // the stored field using the owner and Tracking fixed at link time.
            return SOLNOTECGetType.getDriverEntityValue<T>(Owner, PropertyTypeRef, value, Name, Tracking);
        }

        /// <summary>
        /// Removes this property instance
        /// </summary>
        public void Remove()
        {
            Entity?.RemoveProperty(this.Name);
        }
    }
}
