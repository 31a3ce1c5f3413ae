/*
 * Battle action that carries a squad's initialization data, stamped with an action time.
 */
using Battle;

public class AttackAction : BattleAction
{
    public Battle.InitializeData.SquadInitializeData squadData;
    public AttackAction(float actionTime, Battle.InitializeData.SquadInitializeData squadData)
        : base(actionTime)
    {
        this.squadData = squadData;
    }

}
