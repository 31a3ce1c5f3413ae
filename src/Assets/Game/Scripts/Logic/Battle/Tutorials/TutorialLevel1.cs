/*
 * Sets up the first tutorial battle: after the base setup, initializes the enemy AI with 3, caps
 * its house tower level at 3 and sets both level-up and attack priorities to 1.0.
 */
using Battle;
using UnityEngine;

namespace Tutorial
{
    public class TutorialLevel1 : TutorialBattleController
    {
        public TutorialLevel1() : base()
        {

        }

        protected override void Initialize(ILevelData levelData)
        {
            base.Initialize(levelData);

            _enemyAI.Initialize(3);

            _enemyAI.maxLevelHouseTower = 3;
            _enemyAI.levelUpPrioritet = 1.0f;
            _enemyAI.attackPrioritet = 1.0f;
        }
    }
}
