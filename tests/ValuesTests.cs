/*
 * Checks how typed properties, list properties and SOLNOTECEntityConvert turn .NET values into
 * entity values and back, reading results through the owner's property and type definitions and
 * its notified and current values. show renders any entity value as a compact string, so nested
 * lists, objects, ranges and available values can be compared as text. Owner is the small
 * extension that the other test classes also build on; each one gets a unique name unless a name
 * is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.SDK.Host;
using Xunit;
using C = SOLNOTEC.SDK.SOLNOTECEntityConvert;

/// <summary>
/// Typed and list properties and the value conversion, read back the way the host reads them.
/// </summary>
public class ValuesTests : IDisposable
{
	public class Owner : CPLLCSDKExtension
	{
		public Owner(CPLLCSDKDeviceSettings s = null, string name = null) : base(new DriverControllerCreationArgs(), new DriverImplementationResources(), new SOLNOTECBaseDevice(), s, name ?? "Test" + Guid.NewGuid().ToString("N")) { }
	}

	/// <summary>
	/// Eco carries an explicit id, which is used ahead of any lookup spelling or camel case.
	/// </summary>
	public enum Mode { Off, HeatCool, [SOLNOTECApi(Id = "eco-mode")] Eco }

	class Item
	{
		[EntityValue(Id = "n")] public string Name { get; set; }
		[EntityValue(Id = "l")] public int? Level { get; set; }
		[EntityValue(Id = "m")] public Mode Mode { get; set; }
		/// <summary>
		/// Count has no Id, so it goes out as "count", as the object test shows.
		/// </summary>
		[EntityValue] public int Count;
	}

	readonly Owner owner = new Owner();

	public void Dispose() => owner.Dispose();

	/// <summary>
	/// The value must not be null; list, dictionary, range, relative range and available value are
	/// tried in turn, nested values are rendered recursively, and anything else falls back to
	/// ToString, so a range (0, 10, 1) becomes "0..10/1".
	/// </summary>
	public static string show(DriverEntityValue? value)
	{
		DriverEntityValue v = value.Value;
		DriverEntityValueList l = null; DriverEntityValueDictionary d = null; DriverEntityValueRange r = null; DriverEntityValueRelativeRange rr = null; DriverEntityAvailableValue a = null;
		if(v.TryGetValue(ref l)) return "[" + string.Join(",", l.Select(i => show(i))) + "]";
		if(v.TryGetValue(ref d)) return "{" + string.Join(",", d.Select(e => e.Key + ":" + show(e.Value))) + "}";
		if(v.TryGetValue(ref r)) return $"{r.Minimum}..{r.Maximum}/{r.StepSize}";
		if(v.TryGetValue(ref rr)) return "~" + rr.Value;
		if(v.TryGetValue(ref a)) return a.Value + "=" + a.Name;
		return v.ToString();
	}

	void check<T>(T value, DriverEntityValueType type, string shown)
	{
		string name = "p" + owner.PropertyNames.Count;
		var p = new SOLNOTECProperty<T>(owner, name) { Value = value };
		var def = owner.GetPropertyDefinition(name);
		// A plain type sits inline on the definition, while a named type is found in the owner's
		// type definitions under TypeRef.
		Assert.Equal(type, def.Type?.ValueType ?? ((SOLNOTECTypeDefinition)owner.TypeDefinitions[def.TypeRef]).Definition.ValueType);
		Assert.Equal(shown, show(owner.GetNotifiedValue(name)));
		// What the host was notified of and what it reads back must match.
		Assert.Equal(shown, show(owner.GetPropertyValue(name)));
		p.Remove();
		Assert.DoesNotContain(name, owner.PropertyNames);
	}

	[Fact]
	public void Typed_property_registers_its_type_and_the_host_reads_what_it_notified()
	{
		check("a", DriverEntityValueType.String, "a");
		check(1.5, DriverEntityValueType.Number, 1.5.ToString());
		check(3, DriverEntityValueType.Integer, "3");
		check(true, DriverEntityValueType.Boolean, "True");
		check(new DriverEntityValueRange(0, 10, 1), DriverEntityValueType.NumberRange, "0..10/1");
		check(new DriverEntityValueRelativeRange(5), DriverEntityValueType.RelativeRange, "~5");
		check<IEnumerable<DriverEntityAvailableValue>>(new[] { new DriverEntityAvailableValue("a", "A") }, DriverEntityValueType.List, "[a=A]");
		// An enum with no lookup goes out as its camel-cased name.
		check(Mode.HeatCool, DriverEntityValueType.String, "heatCool");
		check<Mode?>(null, DriverEntityValueType.String, "");
		// The null third member of LevelTransition is left out of the object.
		check(new LevelTransition(50, 200, null), DriverEntityValueType.Object, "{target:50,transitionTimeMs:200}");
		check(new Dictionary<string, int> { ["a"] = 1 }, DriverEntityValueType.Object, "{a:1}");
		check<ICollection<long>>(new List<long> { 1, 2 }, DriverEntityValueType.List, "[1,2]");
	}

	[Fact]
	public void List_property_updates_carry_the_index_of_each_change()
	{
		var list = new SOLNOTECPropertyList<string>(owner, "names");
		Assert.Equal(DriverEntityValueType.String, owner.GetPropertyDefinition("names").Type.ItemValueType);

		// [a,b] then add c gives [a,b,c], insert z at 0 gives [z,a,b,c], removing index 2 gives
		// [z,a,c], and replacing index 1 gives [z,y,c].
		list.Value = new[] { "a", "b" };
		list.Add("c");
		list.Insert(0, "z");
		list.RemoveAt(2);
		list.Replace(1, "y");
		Assert.Equal("[z,y,c]", show(owner.GetNotifiedValue("names")));
		Assert.Equal("[z,y,c]", show(owner.GetPropertyValue("names")));

		list.Clear();
		Assert.Equal("[]", show(owner.GetNotifiedValue("names")));
	}

	/// <summary>
	/// Converts to an entity value and straight back to T.
	/// </summary>
	static T trip<T>(T value) => C.fromValue<T>(C.toValue(value));

	[Fact]
	public void Conversion_round_trips_scalars_enums_lists_objects_and_dictionaries()
	{
		Assert.Equal(("x", 3L, (short)4, 2.5, true), (trip("x"), trip(3L), trip((short)4), trip(2.5), trip(true)));
		Assert.Equal((Mode.HeatCool, Mode.Eco), (trip(Mode.HeatCool), trip(Mode.Eco)));
		// A char goes out as a one-character string.
		Assert.Equal("x", C.fromValue<string>(C.toValue('x')));
		Assert.Equal(new[] { 1, 2 }, trip(new[] { 1, 2 }));
		Assert.Equal(new List<string> { "a" }, trip(new List<string> { "a" }));
		Assert.Equal(new Dictionary<string, long> { ["a"] = 1 }, trip(new Dictionary<string, long> { ["a"] = 1 }));
		var item = trip(new Item { Name = "n", Level = 4, Mode = Mode.HeatCool, Count = 2 });
		Assert.Equal(("n", (int?)4, Mode.HeatCool, 2), (item.Name, item.Level, item.Mode, item.Count));
	}

	[Fact]
	public void Enum_id_is_the_explicit_id_then_the_lookups_spelling_then_camel_case()
	{
		// Defining a type named "Mode" with upper-case values gives the lookup spellings that
		// enumValue uses in place of camel case.
		var def = new SOLNOTECTypeDefinition(owner, "Mode");
		def.AddAvailableValues(new List<string> { "OFF", "HEATCOOL", "ECO" });
		def.Create();
		var lookup = C.lookupFor(owner);

		Assert.Equal("eco-mode", C.enumValue(Mode.Eco, lookup));
		Assert.Equal("HEATCOOL", C.enumValue(Mode.HeatCool, lookup));
		Assert.Equal("heatCool", C.enumValue(Mode.HeatCool));
		// Reading accepts the lookup spelling as well.
		Assert.Equal(Mode.HeatCool, C.fromValue<Mode>(new DriverEntityValue("HEATCOOL")));
	}

	[Fact]
	public void Nullable_and_missing_members_read_back_as_defaults()
	{
		var sent = C.toValue(new Item { Mode = Mode.HeatCool, Count = 2 });
		// Null Name and Level are left out, and Count, which has no Id, goes out camel-cased.
		Assert.Equal("{m:heatCool,count:2}", show(sent));
		var item = C.fromValue<Item>(sent);
		Assert.Equal((null, null, Mode.HeatCool, 2), (item.Name, item.Level, item.Mode, item.Count));

		// An empty object yields every member's default.
		item = C.fromValue<Item>(new DriverEntityValue(new KeyValuePair<string, DriverEntityValue>[0]));
		Assert.Equal((null, null, Mode.Off, 0), (item.Name, item.Level, item.Mode, item.Count));
		// An empty value reads as null or 0, text that is not a boolean reads as null, and an
		// unknown enum name reads as the first member, Off.
		Assert.Equal(((int?)null, 0, (bool?)null, Mode.Off), (C.fromValue<int?>(new DriverEntityValue()), C.fromValue<int>(new DriverEntityValue()), C.fromValue<bool?>(new DriverEntityValue("x")), C.fromValue<Mode>(new DriverEntityValue("none"))));
	}

	[Fact]
	public void Definition_types_go_out_under_their_entity_data_ids()
	{
		C.describe(typeof(List<EntryState>), out var vt, out var itemVt, out var typeRef, out var itemRef);
		// A list of EntryState goes out as a list of strings whose items refer to the entry:State
		// type.
		Assert.Equal((DriverEntityValueType.List, DriverEntityValueType.String, null, "entry:State"), (vt, itemVt, typeRef, itemRef));

		new SOLNOTECProperty<EntryState>(owner, "state") { Value = EntryState.PartiallyOpen };
		new SOLNOTECProperty<LevelTransition>(owner, "level");
		Assert.Equal("entry:State", owner.GetPropertyDefinition("state").TypeRef);
		Assert.Equal("partiallyOpen", show(owner.GetPropertyValue("state")));
		var states = ((SOLNOTECTypeDefinition)owner.TypeDefinitions["entry:State"]).Definition.AvailableValues.Select(a => a.Value);
		// The available values are the camel-cased enum names in declaration order.
		Assert.Equal(Enum.GetNames(typeof(EntryState)).Select(C.camelCase), states);
		var level = ((SOLNOTECTypeDefinition)owner.TypeDefinitions["crestron:LevelTransition"]).Definition.Properties;
		Assert.Equal(new[] { "target", "transitionTimeMs", "current" }, level.Keys);
		// LevelTransition's members go out in this order, and current is typed Number.
		Assert.Equal(DriverEntityValueType.Number, level["current"].Type.ValueType);
	}
}
