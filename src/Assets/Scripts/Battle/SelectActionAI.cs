/*
 * Computer opponent that plays one player's towers through the same BattleController commands a
 * human would use. ElementController stores the player ID and takes the tower list from the active
 * battle in Initialize. Without an active battle the list stays null, and both checks return
 * early. SelectActionAI acts about once per second while the battle is in PLAY. It first runs a
 * level-up check that requests at most one level-up, then an attack check that can send squads
 * from several towers, each toward its nearest target by path length.
 */
using Battle;
using Battle.Controller;
using UnityEngine;

public class ElementController : MonoBehaviour
{
    public byte ControlledPlayerID = 0;

    protected BaseTower[] _allTowers;
    protected BattleController _battleController;    

    public virtual void Initialize(byte playerID)
    {
        ControlledPlayerID = playerID;
        _battleController = BattleManager.Instance.ActiveBattle;
        if (_battleController)
            _allTowers = _battleController.GetTowers();
    }
}

public class SelectActionAI : ElementController
{
    public float attackPrioritet;
    public float levelUpPrioritet;
    public int maxLevelDefenciveTower;
    public int maxLevelHouseTower = 4;
    public float reserveSoldiersAttackRatio = 0.25f;
    public float reserveSoldiersLevelUpRatio = 0.25f;
    [Header("Additional atack settings")]
    public float minAttackCount;
    public bool attackOnlyFire; // Атаковать только башни огня

    /// <summary>
    /// Starts at -2, so the first check fires a little over three seconds into PLAY, and about
    /// every second after that.
    /// </summary>
    private float updateDelay = -2;
    private BaseTower SearchTarget(BaseTower source)
    {        
        float nearestPath = float.MaxValue;
        BaseTower sTarget = null;
        for (int i = 0; i < _allTowers.Length; i++)
        {
            // Targets are towers not owned by this player. With attackOnlyFire set, they are
            // narrowed to fire towers.
            bool isEnemy = (attackOnlyFire) ? (_allTowers[i].Element == ElementType.FIRE && _allTowers[i].PlayerID != ControlledPlayerID) : (_allTowers[i].PlayerID != ControlledPlayerID);
            if (isEnemy)
            {
                // Towers without a path are skipped. The result is null when no target is
                // reachable.
                var path = _battleController.FindPath(source.UniqueID, _allTowers[i].UniqueID);
                if (path != null && path.pathLength < nearestPath)
                {
                    nearestPath = path.pathLength;
                    sTarget = _allTowers[i];
                }
            }
        }
        return sTarget;
    }

    void Update()
    {
        if (_battleController == null || _battleController.State != BattleState.PLAY)
            return;
        
        updateDelay += Time.deltaTime;
        if (updateDelay > 1)
        {
            updateDelay = 0;
            if (levelUpPrioritet > 0f)
                CheckTowerLevelUp();
            if (attackPrioritet > 0f)
                CheckTowersReadiness();
        }
    }
        
    void CheckTowerLevelUp()
    {
        if (_allTowers == null)
            return;
        for (int i = 0; i < _allTowers.Length; i++)
        {
            if (_allTowers[i].PlayerID == ControlledPlayerID && _allTowers[i] is BaseTransformTower)
            {
                BaseTransformTower tower = _allTowers[i] as BaseTransformTower;
                
                // Requires soldiers beyond the reserve to exceed the cost. For example, 40
                // soldiers with a 0.25 reserve leave 30, and 30 - 25 > 0, so a cost of 25 passes.
                bool isEnoughSoldiers = (1f - reserveSoldiersLevelUpRatio) * tower.SoldierCount - tower.NextLevelUpCost > 0;
                if (isEnoughSoldiers && tower.CanLevelUp())
                {
                    if (tower is HouseTower && tower.Level < maxLevelHouseTower)
                    {
                        _battleController.TryLevelUpTower(tower.UniqueID, tower.Level + 1);
                        // Returns after the first request, so at most one level-up is issued per
                        // tick.
                        return;
                    }
                    else if (tower is DefensiveTower && tower.Level < maxLevelDefenciveTower)                    
                    {
                        _battleController.TryLevelUpTower(tower.UniqueID, tower.Level + 1);
                        return;
                    }
                }
            }
        }
    }

    void CheckTowersReadiness()
    {
        if (_allTowers == null)
            return;
        for (int i = 0; i < _allTowers.Length; i++)
        {
            if (_allTowers[i].PlayerID == ControlledPlayerID && _allTowers[i] is BaseTransformTower)
            {
                BaseTransformTower tower = _allTowers[i] as BaseTransformTower;
                // Towers with no capacity are skipped unless the attack reserve is zero.
                if (tower.MaxSoldierCapacity == 0 && reserveSoldiersAttackRatio != 0f)
                    continue;
                // Keeps a reserve that is a fraction of capacity. For example, 30 soldiers,
                // capacity 40 and reserve 0.25 give 30 - 10 = 20.
                float potentialAttack = tower.SoldierCount - tower.MaxSoldierCapacity * reserveSoldiersAttackRatio;
                Debug.Log("attack potintional " + potentialAttack);
                if (potentialAttack < minAttackCount)
                    continue;
                // A random threshold between 4 and 10. Once the potential reaches it, the whole
                // potential is sent: a potential of 20 with a threshold of 7 sends 20.
                float count = 4f + 6f * Random.value;
                if (count <= potentialAttack)
                {
                    count = potentialAttack;
                    BaseTower target = SearchTarget(tower);
                    if (target != null)
                    {                        
                        _battleController.TrySendSquad(ControlledPlayerID, tower.UniqueID, target.UniqueID, count);
                    }
                }
            }
        }
    }
}
