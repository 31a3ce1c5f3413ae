/*
 * Declares SquadKind in Battle.Squad, with two members valued 0 and 1.
 */
namespace Battle.Squad
{
	public enum SquadKind
	{
		DEFAULT_SOLDIER_SQUAD,
		SMALL_SOLDIER
	}
}
