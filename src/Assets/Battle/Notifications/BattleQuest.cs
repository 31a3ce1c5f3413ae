using Engine.Tools;
using Battle;
using UnityEngine;
using Battle.Controller;
using Utils;

using GameEvent;


namespace Battle.Notifications
{
    public class BattleQuest
    {
    }
}
