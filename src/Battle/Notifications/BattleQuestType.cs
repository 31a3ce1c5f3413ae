/*
 * STAY_ALIVE_TIME is 1 and PROTECT_ROAD_TIME is 2, so no member has the value 0.
 */
namespace Battle.Notifications
{
	public enum BattleQuestType
	{
		STAY_ALIVE_TIME = 1,
		PROTECT_ROAD_TIME
	}
}
