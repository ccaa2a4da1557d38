using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLNOTEC.SDK.Extension
{
	/// <summary>
	/// A UI part holding one value with a label, optional available choices and an optional
	/// saved copy; the host sets it through its sequence action.
	/// </summary>
	public class CPLLCSDKExtensionUIValue<T> : CPLLCSDKExtensionUIBase
	{
		public Action<T> onValueChanged;

		protected List<string> _available = new List<string>();
		protected bool _hasAvailable;

		public CPLLCSDKExtensionUIValue(ICPLLCOwner owner, string type, int id, string prefix)
		{
			set_owner(owner);
			set_type(type);
			set_id(id);
			Prefix = prefix;
			ioSave = "Value";
		}

		public T Value { get; set; }

		public string SequenceName { get; set; }

		protected string prLabel => get_fullName() + "Label";

		protected string prValue => get_fullName() + "Value";

		public void establishAttributes(T value)
		{
			if(hasSave)
				addSaved(ioSave, Convert.ToString(value));
		}

		public override void establishAttributes()
		{
			establishAttributes(Value);
		}

		/// <summary>
		/// A saved value, where one is kept, replaces the current one.
		/// </summary>
		public override void retrieveAttributes()
		{
			if(!hasSave)
				return;
			Value = (T)Convert.ChangeType(getSaved(ioSave, Convert.ToString(Value)), typeof(T));
			updateUI();
		}

		public void setAvailable(IEnumerable<string> values)
		{
			_available = values?.ToList() ?? new List<string>();
			_hasAvailable = _available.Count > 0;
		}

		public void initializeUI(string label)
		{
			setProperty(prLabel, label);
		}

		/// <summary>
		/// Sets the value from the driver side: stored and shown, not reported back.
		/// </summary>
		public void setValue(T value)
		{
			storeValue(value);
			updateUI();
		}

		protected virtual void storeValue(T value)
		{
			Value = value;
			if(hasSave)
				storeSaved(ioSave, Convert.ToString(value));
		}

		/// <summary>
		/// A value chosen on the UI: stored, shown and reported through onValueChanged; ignored
		/// while the owner is not licensed.
		/// </summary>
		protected void handleValue(T value)
		{
			if(!get_owner().isLicensed)
				return;
			storeValue(value);
			updateUI();
			onValueChanged?.Invoke(value);
		}

		public override void updateUI(bool visible = true, bool enabled = true)
		{
			setProperty(prValue, Convert.ToString(Value));
			base.updateUI(visible, enabled);
		}

		public override void establishProperties()
		{
			base.establishProperties();
			addProperty(prLabel, string.Empty);
			addProperty(prValue, string.Empty);
		}

		public override void establishActions()
		{
			string name = SequenceName ?? get_fullName();
			SOLNOTECAction a = SOLNOTECAction.Sequence(get_owner(), name, name);
			a.AddParameter<T>(prValue);
			a.onException = onException;
			a.onExecuted += (id, parameters) => handleValue(SOLNOTECAction.getType<T>(parameters, prValue));
		}
	}
}
