/*
 * Declares the SDK's shared contracts: a PropertyTypes enum that classifies property values, four
 * callback delegate shapes, and interfaces for an owning driver, its device extension, attributes,
 * properties, type definitions and devices. ICPLLCOwner is the hub. It carries readiness and
 * licensing flags, handles to the platform's configuration controller, logger and transport, and
 * five string-keyed dictionaries holding attributes, properties, type definitions, events and
 * actions. The other interfaces either appear as value types in those dictionaries or receive the
 * owner, as ICPLLCProperty.Link does. None of the shown declarations contain logic; they fix the
 * member shapes that implementing classes must supply.
 */
using System;
using System.Collections.Generic;
using SOLNOTEC.SDK.Extension;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;

namespace SOLNOTEC.SDK
{
    #region Property Definitions
    /// <summary>
    /// Defines types of properties used when putting definitions together.
    /// </summary>
    public enum PropertyTypes
    {
        /// <summary>
        /// Listed first, so it has the underlying value 0. That makes it what
        /// default(PropertyTypes) and any unassigned PropertyTypes field hold.
        /// </summary>
        Unknown,
        String,
        Double,
        Int16,
        Int32,
        Int64,
        Boolean,
        /// <summary>
        /// These three kinds line up with the rangeProperty, relativeRange and availableValues
        /// parameters accepted by ICPLLCTypeDefinition.AddProperty.
        /// </summary>
        DriverEntityValueRange,
        DriverEntityValueRelativeRange,
        DriverEntityAvailableValue,
        Enum,
        Entries,
        Object,
        Objects
    }
    #endregion
    #region Delegates
    public delegate void sendBool(bool state);

    public delegate void sendString(string message);

    /// <summary>
    /// Takes an area string together with the exception, so one handler call receives both the
    /// context label and the error.
    /// </summary>
    public delegate void sendException(string area, Exception ex);

    public delegate void sendNothing();
    #endregion
    #region Interface Declarations
    public interface ICPLLCOwner
    {
        bool isTesting { get; set; }
        bool isLicensed { get; set; }
        bool isInitialized { get; set; }
        bool initializing { get; set; }
        CPLLCIO ConfigurationFields { get; set; }
        bool isEnabled { get; set; }
        DriverControllerCreationArgs Args { get; set; }
        DriverImplementationResources Resources { get; set; }
        DataDrivenConfigurationController ConfigurationController { get; set; }
        DataDrivenConfigurationControllerArgs cfgArgs { get; set; }
        ReflectedAttributeDriverEntity Entity { get; set; }
        CPLLCSDKExtensionBase Base { get; set; }
        CPLLCSDKDeviceSettings Settings { get; set; }
        IComponentLogger Logger { get; set; }
        DriverEntityTransportTxChannel Transport { get; set; }
        /// <summary>
        /// The dictionaries use string keys with the default comparer, so case matters. Dictionary
        /// throws on a duplicate Add and on an indexer read of a missing key, so code that
        /// registers a name twice or looks up an unregistered one must guard with ContainsKey or
        /// TryGetValue.
        /// </summary>
        Dictionary<string, ICPLLCAttribute> Attributes { get; set; }
        Dictionary<string, ICPLLCProperty> Properties { get; set; }
        Dictionary<string, ICPLLCTypeDefinition> TypeDefinitions { get; set; }
        Dictionary<string, SOLNOTECEvent> Events { get; set; }
        Dictionary<string, SOLNOTECAction> Actions { get; set; }
        Dictionary<string, string> eDict { get; set; }


        /// <summary>
        /// By default the SOLNOTEC part is not set up, and linking is on.
        /// </summary>
        void beginExtension(bool establishSOLNOTEC = false, bool link = true);
        void standardPromptsExtension();
        void pollingExtension();
        void endExtension(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func);
        void beginProperties(string item = "");
        void beginActions(string item = "");
        void beginEvents(string item = "");

        void initializeUISettings();
        void updateTransition();
        void updateState();
        bool initializeHasAuto();
        bool initializeFeedbackOnly();



        void startPolling();
        void stopPolling();
        void licenseStateChanged(bool state);
        void extensionLink();
    }
    public interface ICPLLCDeviceExtension
    {
        void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func);
        void establishProperties();
        void establishActions();
        void establishEvents();
        void handleInitialization();
        void update();
        void updateUIInitialize();
        void updateUI();
    }
    public interface ICPLLCAttribute
    {
        string Name { get; set; }
        bool Changed { get; set; }
        PropertyTypes Type { get; set; }
    }
    /// <summary>
    /// Does not extend ICPLLCAttribute, so this interface alone exposes no Name or Type. Both
    /// interfaces declare Changed, so a class implementing both can satisfy them with one public
    /// property.
    /// </summary>
    public interface ICPLLCAttribute<T> 
    {
        T Value { get; set; }
        T Original { get; set; }
        bool Changed { get; set; }
    }
    public interface ICPLLCProperty
    {
        string Name { get; set; }
        /// <summary>
        /// Only owner and name are required. The string options default to null, prog and refresh
        /// to false, and ui to true, so a bare call links a UI-visible property.
        /// </summary>
        void Link(ICPLLCOwner owner, string name, string range = null, string avail = null, string units = null, string typeref = null,
            bool prog = false, bool ui = true, bool refresh = false, string itemTypeRef = null);
        void Remove();
    }
    public interface ICPLLCProperty<T> 
    {
        T Value { get; set; }
    }
    public interface ICPLLCTypeDefinition
    {
        string Name { get; set; }
        /// <summary>
        /// The generic overload has no enum constraint on T1, so any type argument compiles. The
        /// Type overload lets the enum be chosen at run time.
        /// </summary>
        void AddEnumAvailableValues<T1>();
        void AddEnumAvailableValues(Type enumType);
        void AddAvailableValues(List<string> availableValues);
        void AddProperty(string name, string typeRef);
        void AddProperty(string name, Type type, string typeRef = null, string itemTypeRef = null, string rangeProperty = null,
            string relativeRange = null, string availableValues = null, string units = null);
        void AddProperty<T1>(string name, string typeRef = null, string itemTypeRef = null, string rangeProperty = null, string relativeRange = null,
            string availableValues = null, string units = null);

        void Create();
        void Remove();

    }
    /// <summary>
    /// licenseStateChanged takes one bool and returns void, the sendBool shape, so the method group
    /// converts to a sendBool delegate directly.
    /// </summary>
    public interface ICPLLCDevice
    {
        void Link();
        void RetrieveAttributes();
        void licenseStateChanged(bool state);
    }
    #endregion
}
namespace SOLNOTEC.SDK
{
    /// <summary>
    /// Getter-only here, while ICPLLCOwner declares a same-named get/set property. A class
    /// implementing both can satisfy both with one public property.
    /// </summary>
    public interface ICPLLCConfigurable
    {
        DataDrivenConfigurationController ConfigurationController { get; }
    }
}
