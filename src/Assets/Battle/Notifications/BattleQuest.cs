/*
 * Declares an empty battle quest type with no members or behaviour.
 */
using Battle;
using UnityEngine;
using Battle.Controller;
using Utils;



namespace Battle.Notifications
{
    public class BattleQuest
    {
    }
}
