/*
 * Base class of the owner's UI parts. Each part is named by type + Prefix + Id, and that full name
 * prefixes every property, saved key and visible/enabled binding the part creates, so two parts
 * with the same full name share them. Subclasses set the owner, device, settings, type and id; the
 * owner then calls the virtual lifecycle methods, whose base versions only add and set the Visible
 * and Enabled properties. Saved attributes go to the owner's shared dictionary and file, or to a
 * local in-memory dictionary while there is no owner or base.
 */
using System;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Extension
{
	/// <summary>
	/// Base of the UI parts: identity, owner, device and settings, the visible and enabled
	/// properties, saved attributes, events and sequence actions registered on the owner.
	/// </summary>
	public class CPLLCSDKExtensionUIBase
	{
		public Action<string> onConsole;
		public Action<string, Exception> onException;

		private ICPLLCOwner owner;
		private SOLNOTECBaseDevice device;
		private CPLLCSDKDeviceSettings settings;
		private string type = string.Empty;
		private string coverType = string.Empty;
		private int id;
		private string idText;

		public CPLLCSDKExtensionUIBase()
		{
		}

		public bool hasSave { get; set; }

		public string Prefix { get; set; } = string.Empty;

		/// <summary>
		/// An Id text overrides the number, and setting it to null falls back to the number.
		/// Example: type "Fan", Prefix "HVAC" and id 3 give the full name "FanHVAC3".
		/// </summary>
		public string Id { get => idText ?? id.ToString(); set => idText = value; }

		protected string ioSave { get; set; }

		protected string prVisible => get_fullName() + "Visible";

		protected string prEnabled => get_fullName() + "Enabled";

		protected ICPLLCOwner get_owner() => owner;

		protected void set_owner(ICPLLCOwner owner) => this.owner = owner;

		protected void set_device(SOLNOTECBaseDevice device) => this.device = device;

		protected CPLLCSDKDeviceSettings get_settings() => settings;

		protected void set_settings(CPLLCSDKDeviceSettings settings) => this.settings = settings;

		protected void set_type(string type) => this.type = type ?? string.Empty;

		protected void set_id(int id) => this.id = id;

		protected void set_coverType(string coverType) => this.coverType = coverType ?? string.Empty;

		/// <summary>
		/// Spaces are removed: "Ceiling Fan" becomes "CeilingFan".
		/// </summary>
		protected string get_coverCommandName() => coverType.Replace(" ", string.Empty);

		protected string get_fullName() => type + Prefix + Id;

		public static string friendlyName(string coverType, string text) => coverType + " " + text;

		public virtual void Dispose()
		{
		}

		public virtual void establishAttributes()
		{
		}

		public virtual void retrieveAttributes()
		{
		}

		public virtual void establishProperties()
		{
			addProperty(prVisible, true);
			addProperty(prEnabled, true);
		}

		public virtual void establishActions()
		{
		}

		public virtual void establishEvents()
		{
		}

		public virtual string createUI(int indent = 15)
		{
			return string.Empty;
		}

		public virtual void initializeUI()
		{
		}

		public virtual void updateUI(bool visible = true, bool enabled = true)
		{
			setProperty(prVisible, visible);
			setProperty(prEnabled, enabled);
		}

		protected string uiCommon()
		{
			// Binds the control's visible and enabled attributes to this part's two properties by
			// name.
			return $" visible=\"{prVisible}\" enabled=\"{prEnabled}\"";
		}

		protected void addProperty<T>(string property, T value)
		{
			// Skips when there is no owner yet or the name already exists; an existing property
			// keeps its type and value.
			if(owner == null || owner.Properties.ContainsKey(property))
				return;
			owner.Properties[property] = new SOLNOTECProperty<T>(owner, property) { onException = onException, Value = value };
		}

		protected void setProperty<T>(string property, T value)
		{
			// Does nothing when there is no owner, the name is unknown, or the property holds
			// another type; for example, writing a string to a bool property is ignored.
			if(owner != null && owner.Properties.TryGetValue(property, out ICPLLCProperty p) && p is SOLNOTECProperty<T> typed)
				typed.Value = value;
		}

		protected void setProperty(string property, string value)
		{
			setProperty<string>(property, value);
		}

		protected void addSaved(string key, string defaultValue)
		{
			if(!saved.ContainsKey(get_fullName() + key))
				saved[get_fullName() + key] = defaultValue;
		}

		protected string getSaved(string key, string defaultValue)
		{
			return saved.TryGetValue(get_fullName() + key, out string value) ? value : defaultValue;
		}

		protected void storeSaved(string key, string value)
		{
			// An unchanged value returns without writing, so the file is rewritten only when a
			// value really changes.
			if(saved.TryGetValue(get_fullName() + key, out string stored) && stored == value)
				return;
			saved[get_fullName() + key] = value;
			// With no owner or base, only the local dictionary changes and nothing is persisted.
			owner?.Base?.writeSaved();
		}

		/// <summary>
		/// Resolved on each access: values stored before linking go to the local dictionary and are
		/// not moved over once an owner exists.
		/// </summary>
		private System.Collections.Generic.IDictionary<string, string> saved => owner?.Base?.Saved ?? local;

		private readonly System.Collections.Generic.Dictionary<string, string> local = new System.Collections.Generic.Dictionary<string, string>();

		protected void addEvent(string name, string friendlyName)
		{
			// Removing first lets a re-run replace the event instead of leaving the old one in
			// place.
			SOLNOTECEvent.Remove(owner, name);
			owner.Events[name] = new SOLNOTECEvent(owner, name, friendlyName, true) { onConsole = onConsole, onException = onException };
		}

		protected void raiseEvent(string name)
		{
			if(owner != null && owner.Events.TryGetValue(name, out SOLNOTECEvent e))
				e.Trigger();
		}

		protected void addSequenceAction(string name, string friendlyName, Action handler)
		{
			SOLNOTECAction a = SOLNOTECAction.Sequence(owner, name, friendlyName);
			a.onException = onException;
			// The action's id and parameters are ignored, because the handler takes no arguments.
			a.onExecuted += (id, parameters) => handler();
		}

		protected void removeAction(string name)
		{
			SOLNOTECAction.Remove(owner, name);
		}
	}
}
