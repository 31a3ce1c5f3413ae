/*
 * Five squad states, numbered implicitly from INACTIVE 0 to WAIT_IN_PLACE 4.
 */
namespace Battle.Squad
{
	public enum SquadState
	{
		INACTIVE,
		EXIT,
		MOVE,
		ENTER,
		WAIT_IN_PLACE
	}
}
