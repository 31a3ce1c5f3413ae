/*
 * Timed battle action that carries tower initialization data as the transform target values, plus
 * a list of tower effect components.
 */
using Battle.InitializeData;
using System.Collections.Generic;
using System;

namespace Battle.Action
{
    public class SuccessTransformTower : BattleAction
    {
        public TowerInitializeData targetTransformValues;
        public List<TowerEffectComponent> towerEffects;

        public SuccessTransformTower(float actionTime, byte towerID, TowerInitializeData transformValues)
            : base(actionTime)
        {
            this.targetTransformValues = transformValues;
        }
    }
}
