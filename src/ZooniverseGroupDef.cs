using SimpleJSON;

/// <summary>
/// One group of the project as the groups answer lists it; looked up by name against the dataset list.
/// </summary>
public class ZooniverseGroupDef
{
	public string name;

	public static ZooniverseGroupDef FromJson(JSONNode node)
	{
		ZooniverseGroupDef def = new ZooniverseGroupDef();
		def.name = node["name"].Value;
		return def;
	}
}
