namespace SOLNOTEC.SDK
{
    using System;
    using System.Collections.Generic;
    using Crestron.DeviceDrivers.EntityModel.Data;
    using Crestron.DeviceDrivers.SDK.EntityModel;

    /// <summary>
    /// A list of entity properties.
    /// </summary>
    /// <typeparam name="T">The item type.</typeparam>
    public class SOLNOTECPropertyList<T> : ICPLLCProperty
    {
        internal ICPLLCOwner Owner;
        internal ReflectedAttributeDriverEntity Entity;
        internal DelegatePropertyInstance _prop;
        internal Action<string> _console;
        internal string propertyTypeRef;
        internal DriverEntityValueType _itemValueType;

        /// <summary>
        /// Represents a lock object that is used for synchronization of entity property values.
        /// </summary>
        private readonly object syncProp = new object();

        /// <summary>
        /// Represents a collection of entity property values.
        /// </summary>
        private readonly List<T> value = new List<T>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SOLNOTECPropertyList{T}"/> class.
        /// </summary>
        public SOLNOTECPropertyList()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SOLNOTECPropertyList{T}"/> class.
        /// </summary>
        /// <param name="owner">The entity that manages the event.</param>
        /// <param name="name">The name of the entity. This value must be unique to the driver instance.</param>
        /// <param name="itemTypeRef">An optional type reference to the item value for the property (for example, "Room linked").</param>
        /// <param name="itemValueType">An optional value type to specify the item value type.</param>
        public SOLNOTECPropertyList(ICPLLCOwner owner, string name, string itemTypeRef = null, DriverEntityValueType itemValueType = DriverEntityValueType.Null)
        {
            // This must be stored before Link runs, because Link reads it to override the
            // described item value type. DriverEntityValueType.Null means "keep the described
            // type".
            _itemValueType = itemValueType;
            Link(owner, name, itemTypeRef);
        }

        /// <summary>
        /// Gets or sets the handler invoked to log messages to the console.
        /// </summary>
        public Action<string> onConsole
        {
            get
            {
                // The console handler is withheld only when an owner exists and is not testing.
                // With no owner, whatever handler was set is still returned, so logging works
                // before linking.
                if (Owner?.isTesting == false)
                    return null;

                return _console;
            }
            set { _console = value; }
        }

        /// <summary>
        /// The name of this property instance.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// An action invoked when an exception occurs.
        /// </summary>
        public Action<string, Exception> onException;

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Reading Count takes the list lock, so formatting this object synchronizes with
            // writers.
            return "[" + typeof(T).Name + " -- " + Count + "]";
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
        /// <param name="itemTypeRef">An optional type reference to the item value for the property (for example, "Room linked").</param>
        public void Link(ICPLLCOwner owner, string name, string range = null, string avail = null, string units = null, string typeref = null, bool prog = false, bool ui = true, bool refresh = false, string itemTypeRef = null)
        {
            // This overload forwards only owner, name and itemTypeRef. The range, avail, units,
            // typeref, prog, ui and refresh arguments are accepted but have no effect on a list
            // property.
            Link(owner, name, itemTypeRef);
        }

        /// <summary>
        /// Performs actual linking of the property with the driver framework.
        /// </summary>
        /// <param name="owner">The entity that manages the event.</param>
        /// <param name="name">The entity object name.</param>
        /// <param name="itemTypeRef">An optional item type reference.</param>
        private void Link(ICPLLCOwner owner, string name, string itemTypeRef)
        {
            // Any failure during linking is reported through onException and swallowed. The
            // property may then be left partly initialized, with _prop or Entity unset.
            try
            {
                onConsole?.Invoke("Linking " + name + " of " + typeof(T).Name + " type with type ref " + itemTypeRef);

                Owner = owner;
                this.Name = name;

                Entity = Owner?.Entity;

                SOLNOTECEntityConvert.describe(typeof(T), out DriverEntityValueType itemValueType, out DriverEntityValueType _, out string describedTypeRef, out string _);
                if (_itemValueType != DriverEntityValueType.Null)
                {
                    // An explicit item value type from the constructor wins over the one derived
                    // from T.
                    itemValueType = _itemValueType;
                }

                if (Owner != null)
                {
                    // A type definition for T is registered only when there is an owner and the
                    // caller gave no item type reference of their own.
                    if (itemTypeRef == null)
                    {
                        SOLNOTECTypeDefinition.FromType(Owner, typeof(T));
                    }
                }

                // A caller-supplied reference takes precedence over the localized type name
                // derived from T.
                propertyTypeRef = itemTypeRef ?? describedTypeRef;

                DriverEntityLocalizedString localizedName = new DriverEntityLocalizedString();

                // The property is always declared as a List whose items are of type itemValueType. Only the
                // item type varies.
                DriverEntityTypeDefinition propType = new DriverEntityTypeDefinition(DriverEntityValueType.List, itemValueType, propertyTypeRef);

                DriverEntityPropertyDefinition definition = new DriverEntityPropertyDefinition(localizedName, null, propType);
                // No metadata is passed. Reads by the framework go through getValue, which
                // snapshots the list on each call.
                _prop = new DelegatePropertyInstance(definition, null, getValue);

                // With no owner or entity, nothing is registered. The list still works locally,
                // but its notifications go nowhere.
                Entity?.AddProperty(Entity, this.Name, _prop);
            }
            catch (Exception ex)
            {
                onException?.Invoke("Link Exception: " + name, ex);
            }
        }

        /// <summary>
        /// Gets the count of the list.
        /// </summary>
        public int Count
        {
            get
            {
                lock (syncProp)
                    return value.Count;
            }
        }

        /// <summary>
        /// Gets the value at the specified index of the list.
        /// </summary>
        /// <param name="index">The zero-based index.</param>
        public T this[int index]
        {
            get
            {
                lock (syncProp)
                    return value[index];
            }
        }

        /// <summary>
        /// Gets or sets the list value. 
        /// </summary>
        public IEnumerable<T> Value
        {
            get
            {
                lock (syncProp)
                    return new List<T>(value);
            }
            set
            {
                try
                {
                    onConsole?.Invoke("Setting Value for " + Name);
                    // The whole list is replaced under one lock, so readers see either the old or
                    // the new contents. Assigning null empties the list instead of throwing.
                    lock (syncProp)
                    {
                        this.value.Clear();
                        if (value != null)
                            this.value.AddRange(value);
                    }

                    // Notification happens outside the lock and sends a full snapshot rather than
                    // a per-item update. ValueToNotify takes the lock again to copy.
                    Entity?.NotifyPropertyChanged(Name, ValueToNotify());
                }
                catch (Exception ex)
                {
                    onException?.Invoke("Value Exception: " + Name, ex);
                }
            }
        }

        /// <summary>
        /// Determines the index of a specific item in the list.
        /// </summary>
        /// <param name="item">The item to locate.</param>
        public int IndexOf(T item)
        {
            lock (syncProp)
                return value.IndexOf(item);
        }

        /// <summary>
        /// Adds an item to the list.
        /// </summary>
        /// <param name="item">The item to add to the list.</param>
        public void Add(T item)
        {
            onConsole?.Invoke("Adding value to " + Name);
            // Count and Insert each take the lock separately. A concurrent change between them can
            // move the index, or make it invalid, in which case Insert reports the exception.
            Insert(Count, item);
        }

        /// <summary>
        /// Inserts an item the list at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index where the item shall be inserted.</param>
        /// <param name="item">The item to insert into the list.</param>
        public void Insert(int index, T item)
        {
            try
            {
                // An out-of-range index makes List.Insert throw inside the try. The exception goes
                // to onException, and no notification is sent.
                onConsole?.Invoke(string.Format("Inserting ({0}) value at index {1}", Name, index));
                // The list is changed under the lock, but the framework is notified after the lock
                // is released. Concurrent edits can therefore deliver notifications in a different
                // order than the changes happened.
                lock (syncProp)
                    value.Insert(index, item);

                // The update carries only the inserted item and its index, for example "insert at
                // 2". It relies on the framework's copy matching the local list up to this point.
                NotifyPropertyChanged(DriverEntityValueUpdate.CreateListInsertion(index, GetItemValue(item)));
            }
            catch (Exception ex)
            {
                onException?.Invoke("Insert Exception: " + Name, ex);
            }
        }

        /// <summary>
        /// Removes an item from the list.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove</param>
        public void RemoveAt(int index)
        {
            try
            {
                onConsole?.Invoke(string.Format("Removing ({0}) value at index {1}", Name, index));
                lock (syncProp)
                    value.RemoveAt(index);

                // A deletion update carries only the index. The removed value is not reported.
                NotifyPropertyChanged(DriverEntityValueUpdate.CreateDeletion(index));
            }
            catch (Exception ex)
            {
                onException?.Invoke("RemoveAt Exception: " + Name, ex);
            }
        }

        /// <summary>
        /// Replaces the item at index and reports it as a single-element update. An index equal to
        /// or beyond Count throws, is reported through onException, and leaves the list unchanged.
        /// </summary>
        public void Replace(int index, T item)
        {
            try
            {
                onConsole?.Invoke(string.Format("Replacing ({0}) value at index {1}", Name, index));
                lock (syncProp)
                    value[index] = item;

                // Create(index, value) sends a replacement of that position rather than an
                // insertion, so the list length the framework sees stays the same.
                NotifyPropertyChanged(DriverEntityValueUpdate.Create(index, GetItemValue(item)));
            }
            catch (Exception ex)
            {
                onException?.Invoke("Replace Exception: " + Name, ex);
            }
        }

        /// <summary>
        /// Removes all items from the list.
        /// </summary>
        public void Clear()
        {
            onConsole?.Invoke("Clearing list value for " + Name);
            // Clearing goes through the Value setter. The framework therefore receives one full
            // empty-list value, not a deletion per item.
            Value = new List<T>();
        }

        /// <summary>
        /// Notifies the framework that the value for the property has changed.
        /// </summary>
        /// <param name="update">The update to report.</param>
        private void NotifyPropertyChanged(DriverEntityValueUpdate update)
        {
            onConsole?.Invoke("Notifying update for " + Name);
            // A single change is wrapped as a one-element batch of updates under this property's
            // name.
            Entity?.NotifyPropertyChanged(Name, DriverEntityValueUpdate.Create(new[] { update }));
        }

        /// <summary>
        /// Gets the property value for an item.
        /// </summary>
        /// <param name="item">The value.</param>
        /// <returns>The value wrapped as a <see cref="DriverEntityValue"/>.</returns>
        private DriverEntityValue GetItemValue(T item)
        {
            return SOLNOTECEntityConvert.toValue(item, SOLNOTECEntityConvert.lookupFor(Owner));
        }

        /// <summary>
        /// Gets the property value for all (yup, all) items.
        /// </summary>
        /// <returns>The value wrapped as a <see cref="DriverEntityValue"/>.</returns>
        private DriverEntityValue ValueToNotify()
        {
            List<T> snapshot;
            lock (syncProp)
                snapshot = new List<T>(value); // make a copy

            // Conversion uses the owner's type lookup. Owner may be null if linking never set it.
            return SOLNOTECEntityConvert.toValue(snapshot, SOLNOTECEntityConvert.lookupFor(Owner));
        }

        /// <summary>
        /// Gets value lambda for CROSSFRAMEWORK.
        /// </summary>
        /// <param name="o">The derived object.</param>
        /// <param name="l">Type lookup for driver property.</param>
        /// <returns>The list value wrapped as a <see cref="DriverEntityValue"/>.</returns>
        protected DriverEntityValue? getValue(object o, EntityTypeLookup l)
        {
            // The framework-supplied object and lookup are ignored. The value always comes from
            // this list's own contents.
            onConsole?.Invoke(string.Format("Getting List Value {0} with count {1}", Name, Count));
            return ValueToNotify();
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
