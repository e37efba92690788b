using SimpleJSON;

/// <summary>
/// One dataset (chunk) of the dataset list; its name matches a group of the project.
/// </summary>
public class ChunkGroupDef
{
	public string name;

	public static ChunkGroupDef FromJson(JSONNode node)
	{
		ChunkGroupDef def = new ChunkGroupDef();
		def.name = node["name"].Value;
		return def;
	}
}
