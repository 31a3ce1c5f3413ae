/*
 * Sets up the third tutorial battle: after the base setup, initializes the enemy AI with 3, caps
 * its house tower level at 4 and sets both level-up and attack priorities to 1.0.
 */
using Battle;
using UnityEngine;

namespace Tutorial
{
    class TutorialLevel3 : TutorialBattleController
    {
        public TutorialLevel3() : base()
        {

        }

        protected override void Initialize(ILevelData levelData)
        {
            base.Initialize(levelData);
            _enemyAI.Initialize(3);

            _enemyAI.maxLevelHouseTower = 4;
            _enemyAI.levelUpPrioritet = 1.0f;
            _enemyAI.attackPrioritet = 1.0f;
        }
    }
}
