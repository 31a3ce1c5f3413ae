/*
 * Declares SoldierSize in Battle.Squad: SMALL 0, MEDIUM 1 and BIG 2.
 */
namespace Battle.Squad
{
	public enum SoldierSize
	{
		SMALL,
		MEDIUM,
		BIG
	}
}
