/*
 * Holds the state that all UI parts of one owner share: the names of the page properties, an error
 * flag, and a key-to-string dictionary of saved attributes. The constructor loads that dictionary
 * from a JSON file in the data folder, and writeSaved writes it back in full. The class also
 * creates missing page properties as empty strings and builds an entity type instance for a
 * registered type id.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Newtonsoft.Json;
using SOLNOTEC.Support;

namespace SOLNOTEC.SDK.Extension
{
	/// <summary>
	/// The owner's shared page properties, its error state and its registered types.
	/// </summary>
	public class CPLLCSDKExtensionBase
	{
		public static readonly string[] propertiesUI = new string[] { "UIContent", "UIPageHeader", "UIPageHeaderIcon", "UIStyleMainSuggestionWidth2", "UIStyleMainSuggestionHeight2", "UIScreenAVunit", "CoverType", af.ge(-111094411), af.ge(-111094634), af.ge(-111094737), af.ge(-111094690) };
		public static readonly string[] propertiesMain = new string[] { "Error Message", "Fan_feedback", "Fan_On/Off", "ButtonFanPower.numericIndirectText(1)", af.ge(-111094656), af.ge(-111094607) };

		public bool _hasError;

		/// <summary>
		/// The saved attributes of the UI parts, by key, kept in one file in the data folder.
		/// </summary>
		public readonly Dictionary<string, string> Saved;

		public readonly string SavedFile;

		private readonly ICPLLCOwner owner;

		public CPLLCSDKExtensionBase(ICPLLCOwner owner, string savedFile)
		{
			this.owner = owner;
			SavedFile = savedFile;
			string path = Path.Combine(SOLNOTECFile.getSOLNOTECDirectory, savedFile);
			// A missing file, or one that holds JSON null, gives an empty dictionary; invalid JSON
			// throws out of the constructor.
			Saved = (File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : null) ?? new Dictionary<string, string>();
		}

		public void writeSaved()
		{
			// The whole dictionary is serialized on each call, not just the changed key.
			SOLNOTECFile.WriteAtomic(SOLNOTECFile.getSOLNOTECDirectory, SavedFile, JsonConvert.SerializeObject(Saved));
		}

		public PropertyChangeTracker PropertyChangeTracker => owner.Entity.PropertyChangeTracker;

		public void establishPropertiesUI()
		{
			establishStrings(propertiesUI);
		}

		public void establishPropertiesMain()
		{
			establishStrings(propertiesMain);
		}

		private void establishStrings(string[] names)
		{
			// Existing properties keep their values, so calling either establish method twice
			// resets nothing.
			foreach(string name in names.Where(n => !owner.Properties.ContainsKey(n)))
				owner.Properties[name] = new SOLNOTECProperty<string>(owner, name) { Value = string.Empty };
		}

		public EntityTypeInstance getTypeInstance(string id)
		{
			// Returns null when the id is unknown or its definition is not a
			// SOLNOTECTypeDefinition.
			return owner.TypeDefinitions.TryGetValue(id, out ICPLLCTypeDefinition d) && d is SOLNOTECTypeDefinition t ? new CPLLCSDKEntityTypeInstance(t.Definition) : null;
		}
	}
}
