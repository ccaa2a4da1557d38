using System;
using System.Collections.Generic;
using System.Globalization;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Extension
{
	/// <summary>
	/// The page of one climate unit: its temperature, its mode lists (mode, fan, swing, smart) and
	/// its set points (heat, cool, auto, slab). What the unit has is read with the attributes, and
	/// only those controls get a line and an action; a command reaches the unit's driver while
	/// the owner is licensed and enabled.
	/// </summary>
	public class CPLLCSDKExtensionUIHVAC : CPLLCSDKExtensionUIBase
	{
		public Action onButtonPressed;
		public Action<string, string> onStateChanged;

		private readonly CPLLCHVACDevice hvac;
		private readonly (string name, Func<bool> has, Func<Dictionary<string, string>> choices, Func<string> current, Action<string> send)[] lists;
		private readonly (string name, Func<bool> has, Func<SOLNOTECRange> range, Action<double> set)[] setPoints;
		private readonly bool[] hasList;
		private readonly bool[] hasSetPoint;
		private readonly string[] listValues;
		private readonly double[] setPointValues;
		private string temperature = string.Empty;
		private string label = string.Empty;
		private string icon = string.Empty;

		public CPLLCSDKExtensionUIHVAC(ICPLLCOwner owner, CPLLCHVACDevice device, CPLLCSDKDeviceSettings settings, int id, bool hasSave)
		{
			set_owner(owner);
			set_device(device);
			set_settings(settings);
			set_type(settings?.coverType);
			set_coverType(settings?.coverType);
			set_id(id);
			Prefix = "HVAC";
			this.hasSave = hasSave;
			hvac = device;

			lists = new (string, Func<bool>, Func<Dictionary<string, string>>, Func<string>, Action<string>)[]
			{
				("Mode", () => hvac.hasModes, () => hvac.modes, () => hvac.currentMode, hvac.sendModeCommand),
				("Fan", () => hvac.hasFan, () => hvac.fanModes, () => hvac.currentFanMode, hvac.sendFanCommand),
				("Swing", () => hvac.hasSwing, () => hvac.swingModes, () => hvac.currentSwing, hvac.sendSwingCommand),
				("Smart", () => hvac.hasSmart, () => hvac.smartModes, () => hvac.currentSmart, hvac.sendSmartCommand),
			};
			setPoints = new (string, Func<bool>, Func<SOLNOTECRange>, Action<double>)[]
			{
				("Heat", () => hvac.hasThermostat, () => hvac.heat, hvac.setHeatTemp),
				("Cool", () => hvac.hasThermostat, () => hvac.cool, hvac.setCoolTemp),
				("Auto", () => hvac.hasThermostat, () => hvac.auto, hvac.setAutoTemp),
				("Slab", () => hvac.hasSlab, () => hvac.slab, hvac.setSlabTemp),
			};
			hasList = new bool[lists.Length];
			hasSetPoint = new bool[setPoints.Length];
			listValues = new string[lists.Length];
			setPointValues = new double[setPoints.Length];
			for(int i = 0; i < listValues.Length; i++)
				listValues[i] = string.Empty;
		}

		private string caControl(string name) => get_fullName() + name;

		private string prControlLabel(string name) => get_fullName() + name + "Label";

		private string prControlValue(string name) => get_fullName() + name + "Value";

		private string prControlVisible(string name) => get_fullName() + name + "Visible";

		private string prTemperature => prControlValue("Temperature");

		private string prTemperatureVisible => prControlVisible("Temperature");

		/// <summary>
		/// Without a console while not testing.
		/// </summary>
		public void Link(bool isTesting)
		{
			if(!isTesting)
				onConsole = null;
		}

		/// <summary>
		/// Reads which mode lists and set points the unit has; the page and the actions follow it.
		/// </summary>
		public override void retrieveAttributes()
		{
			for(int i = 0; i < lists.Length; i++)
				hasList[i] = lists[i].has();
			for(int i = 0; i < setPoints.Length; i++)
				hasSetPoint[i] = setPoints[i].has();
			onConsole?.Invoke($"{get_fullName()} retrieveAttributes lists {string.Join(",", hasList)} set points {string.Join(",", hasSetPoint)}");
		}

		public override void establishProperties()
		{
			base.establishProperties();
			addProperty(prTemperature, string.Empty);
			addProperty(prTemperatureVisible, false);
			foreach(var list in lists)
			{
				addProperty(prControlLabel(list.name), string.Empty);
				addProperty(prControlValue(list.name), string.Empty);
				addProperty(prControlVisible(list.name), false);
			}
			foreach(var setPoint in setPoints)
			{
				addProperty(prControlLabel(setPoint.name), string.Empty);
				addProperty(prControlValue(setPoint.name), 0d);
				addProperty(prControlVisible(setPoint.name), false);
			}
		}

		public override void establishActions()
		{
			for(int i = 0; i < lists.Length; i++)
			{
				removeAction(caControl(lists[i].name));
				if(hasList[i])
					addCommand(lists[i].name, lists[i].send);
			}
			for(int i = 0; i < setPoints.Length; i++)
			{
				removeAction(caControl(setPoints[i].name));
				if(hasSetPoint[i])
					addCommand(setPoints[i].name, setPoints[i].set);
			}
		}

		/// <summary>
		/// An action of the page; its one parameter carries the chosen value.
		/// </summary>
		private void addCommand<T>(string name, Action<T> command)
		{
			SOLNOTECAction a = SOLNOTECAction.UI(get_owner(), caControl(name));
			a.AddParameter<T>(SOLNOTECCons.cValue);
			a.onException = onException;
			a.onExecuted += (id, parameters) => execute(name, () => command(SOLNOTECAction.getType<T>(parameters, SOLNOTECCons.cValue)));
		}

		private void execute(string name, Action command)
		{
			onConsole?.Invoke($"{get_fullName()} {name} licensed {get_owner().isLicensed} enabled {get_owner().isEnabled}");
			if(!get_owner().isLicensed || !get_owner().isEnabled)
				return;
			command();
			onButtonPressed?.Invoke();
		}

		public override string createUI(int indent = 15)
		{
			string ui =
				CPLLCSDKUIX.uiBeginOfLine("text", indent) + CPLLCSDKUIX.uiId(caControl("Temperature")) + CPLLCSDKUIX.uiValue(prTemperature) +
				$" visible=\"{prTemperatureVisible}\"" + CPLLCSDKUIX.uiEndofLine(true);
			for(int i = 0; i < lists.Length; i++)
			{
				if(!hasList[i])
					continue;
				ui += line("list", lists[i].name, $" items=\"{string.Join(",", lists[i].choices().Keys)}\"", indent);
			}
			for(int i = 0; i < setPoints.Length; i++)
			{
				if(!hasSetPoint[i])
					continue;
				SOLNOTECRange r = setPoints[i].range();
				ui += line("setpoint", setPoints[i].name, string.Format(CultureInfo.InvariantCulture, " min=\"{0}\" max=\"{1}\" step=\"{2}\"", r.min, r.max, r.step), indent);
			}
			return ui;
		}

		private string line(string kind, string name, string attributes, int indent)
		{
			return
				CPLLCSDKUIX.uiBeginOfLine(kind, indent) +
				CPLLCSDKUIX.uiId(caControl(name)) +
				CPLLCSDKUIX.uiLabel(prControlLabel(name)) +
				CPLLCSDKUIX.uiValue(prControlValue(name)) +
				attributes +
				$" visible=\"{prControlVisible(name)}\" enabled=\"{prEnabled}\"" +
				CPLLCSDKUIX.uiEndofLine(true);
		}

		public override void initializeUI()
		{
			foreach(var list in lists)
				setProperty(prControlLabel(list.name), list.name);
			foreach(var setPoint in setPoints)
				setProperty(prControlLabel(setPoint.name), setPoint.name);
		}

		/// <summary>
		/// Takes the unit's reported state; a changed label or icon is reported through
		/// onStateChanged.
		/// </summary>
		public void updateDeviceValues()
		{
			for(int i = 0; i < lists.Length; i++)
				listValues[i] = lists[i].current() ?? string.Empty;
			for(int i = 0; i < setPoints.Length; i++)
				setPointValues[i] = setPoints[i].range().value;
			temperature = hvac.hasCurrentTemp ? hvac.currentTemp.ToString("0.#", CultureInfo.InvariantCulture) + (hvac.isCentigrade ? "°C" : "°F") : string.Empty;

			string newLabel = (listValues[0] + " " + temperature).Trim();
			string newIcon = listValues[0];
			bool changed = newLabel != label || newIcon != icon;
			label = newLabel;
			icon = newIcon;
			onConsole?.Invoke($"{get_fullName()} updateDeviceValues label {label} icon {icon} changed {changed}");
			if(changed)
				onStateChanged?.Invoke(label, icon);
		}

		/// <summary>
		/// The mode and, when the unit reports one, its temperature.
		/// </summary>
		public string getLabel()
		{
			return label;
		}

		/// <summary>
		/// The current mode's name, one of the mode names shared by drivers.
		/// </summary>
		public string getIcon()
		{
			return icon;
		}

		public override void updateUI(bool visible = true, bool enabled = true)
		{
			setProperty(prTemperature, temperature);
			setProperty(prTemperatureVisible, visible && hvac.hasCurrentTemp);
			for(int i = 0; i < lists.Length; i++)
			{
				setProperty(prControlValue(lists[i].name), listValues[i]);
				setProperty(prControlVisible(lists[i].name), visible && hasList[i]);
			}
			for(int i = 0; i < setPoints.Length; i++)
			{
				setProperty(prControlValue(setPoints[i].name), setPointValues[i]);
				setProperty(prControlVisible(setPoints[i].name), visible && hasSetPoint[i] && isShown(i));
			}
			base.updateUI(visible, enabled);
		}

		/// <summary>
		/// A unit with a single set point shows the one of its mode (heat, cool, otherwise auto);
		/// other units show heat and cool. The slab set point is shown whenever the unit has one.
		/// </summary>
		private bool isShown(int setPoint)
		{
			if(setPoints[setPoint].name == "Slab")
				return true;
			if(!hvac.useSingleSetPoint)
				return setPoints[setPoint].name != "Auto";
			string mode = listValues[0];
			string single = mode == CPLLCHVACDevice.cHeat ? "Heat" : mode == CPLLCHVACDevice.cCool ? "Cool" : "Auto";
			return setPoints[setPoint].name == single;
		}
	}
}
