/*
 * Six tags in Battle.Tower.MapEditor: DEFAULT is 0, then LEFT through DOWN take 1 to 5.
 */
namespace Battle.Tower.MapEditor
{
	public enum SpawnPointTag
	{
		DEFAULT,
		LEFT,
		CENTER,
		RIGHT,
		TOP,
		DOWN
	}
}
