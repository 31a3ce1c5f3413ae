/*
 * Turns a tower's soldiers into rune progress, then waits for the rune to be collected. During
 * play in PREPARE_SPELL, LocalUpdate pays RUNE_PROGRESS_PRICE_SEC soldiers per second and advances
 * runeProgressRatio, switching to WAIT_USE_SPELL at 1. SynchronizeData applies a snapshot's shield
 * and progress and moves the state either way to match. Selecting the altar as a single target
 * while it waits asks the battle controller to collect the rune. Update eases a displayed progress
 * toward the real ratio and passes it to the customize component that ChangeTowerElement picks up.
 */
using UnityEngine;
using Battle.InitializeData;
using Battle.Tower;
using System;

public sealed class AltarTower : BaseTransformTower
{

    /// <summary>
    /// Each array has one entry, for level 0, the only level the altar can have.
    /// </summary>
    public static float[] LEVEL_UP_PRICE = new float[] { -1f };
    public static float[] MAX_CAPACITY = new float[] { 30f };

    public AltarState altarState { get; private set; }
    public float runeProgressRatio { get; private set; }

    private TowerEffectComponent _soulsShieldEffect;

    /// <summary>
    /// Remembers the last success flag, so LocalUpdate pushes visuals only when it changes.
    /// </summary>
    private bool _isLastRuneProgressSuccess;

    private AltarTowerCustomize _altarTowerCustomize;

    /// <summary>
    /// Displayed progress, eased toward runeProgressRatio in Update.
    /// </summary>
    private float _visualAltarProgress;

    public override void InitializeTower(TowerInitializeData initializeData)
    {
        MaxUpgradeLevel = 0;
        base.InitializeTower(initializeData);

        // The altar starts in the success state, so no red wink shows.
        SetIsSuccessRuneProgress(true);
    }

    public override void SynchronizeData(TowerSnapshotData data)
    {
        base.SynchronizeData(data);
        if (data != null && data is AltarSnapshotData)
        {
            AltarSnapshotData snapShotData = data as AltarSnapshotData;

            // The shield effect is created on the first positive value, updated after that, and
            // removed once the value drops to zero or below.
            if (snapShotData.altarSoulsShield > 0)
            {
                if (_soulsShieldEffect == null)
                {
                    _soulsShieldEffect = SetOrCreateTowerEffect(new TowerEffect(TowerEffectType.SOULS_SHIELD, snapShotData.altarSoulsShield));
                }
                else
                {
                    _soulsShieldEffect.SetEffectValue(snapShotData.altarSoulsShield);
                }
            }
            else if (_soulsShieldEffect != null)
            {
                RemoveTowerEffect(_soulsShieldEffect);
                _soulsShieldEffect = null;
            }

            SetRuneProgress(snapShotData.runeProgress);
            // The state is brought in line with the snapshot: a full rune while preparing starts
            // the wait, and a ratio below 1 while waiting goes back to preparing.
            if (altarState == AltarState.PREPARE_SPELL)
            {
                if (runeProgressRatio >= 1f)
                {
                    SetAltarState(AltarState.WAIT_USE_SPELL);
                }
                else
                {
                    SetIsSuccessRuneProgress(SoldierCount > 0);
                }
            }
            else if (altarState == AltarState.WAIT_USE_SPELL)
            {
                if (runeProgressRatio < 1f)
                {
                    SetAltarState(AltarState.PREPARE_SPELL);
                }
            }
        }
    }

    public override void SetSelected(bool value, bool isSingleTarget = false)
    {
        base.SetSelected(value, isSingleTarget);
        // Only a single-target selection made while the rune is ready triggers collection.
        if (isSingleTarget && altarState == AltarState.WAIT_USE_SPELL)
        {
            _battleController.TryCollectAltarRune(this);
        }
    }

    public Vector3 GetCollectRunePosition()
    {
        if (_altarTowerCustomize != null)
        {
            // Without a customize component, the tower's own position is used.
            return _altarTowerCustomize.GetSphereWorldPosition();
        }
        return cachedTransform.position;
    }

    public void ShowCollectRuneEffect()
    {
        PooledEffect collectRuneEffect = SceneSingleton<BattlePoolsSingleton>.Instance.collectRuneEffectPool.GetFromPool();

        if (collectRuneEffect != null)
        {
            collectRuneEffect.cachedTransform.position = GetCollectRunePosition();
            collectRuneEffect.SetStartColorForAllParticles(ElementValues.GetColorByElement(Element));
        }
    }

    public override void UpdateTowerValues(TowerInitializeData initializeData)
    {
        base.UpdateTowerValues(initializeData);

        if (initializeData is AltarInitializeData)
        {
            AltarInitializeData altarData = initializeData as AltarInitializeData;
            SetRuneProgress(altarData.runeProgressRatio);
        }
    }

    public override void ChangeTowerElement(ElementType element)
    {
        base.ChangeTowerElement(element);

        if (_towerCustomizeComponent != null)
        {
            // The cast yields null for other component types; if there is no component at all, the
            // previous value is kept.
            _altarTowerCustomize = _towerCustomizeComponent as AltarTowerCustomize;
        }

        if (_altarTowerCustomize != null)
        {
            _altarTowerCustomize.InitializeElement(element);
        }
    }

    public void SetAltarState(AltarState newState)
    {
        altarState = newState;
        switch (altarState)
        {
            default:
                break;
            case AltarState.PREPARE_SPELL:
                if (_altarTowerCustomize != null)
                {
                    _altarTowerCustomize.PlayCollectRuneEffect();
                }
                break;
            case AltarState.WAIT_USE_SPELL:
                SetIsSuccessRuneProgress(true);
                break;
        }
    }

    public void SetRuneProgress(float ratio)
    {
        runeProgressRatio = ratio;
        // Only exactly 0 or 1 and above snap the display; other values are eased in by Update.
        if (ratio == 0)
        {
            _visualAltarProgress = 0;
        }
        else if (ratio >= 1)
        {
            _visualAltarProgress = 1;
        }
    }

    public void SetIsSuccessRuneProgress(bool runeProgressSuccess)
    {
        if (_altarTowerCustomize != null)
        {
            _altarTowerCustomize.SetSuccessRuneProgress(runeProgressSuccess);
        }

        if (_towerPowerCloud != null)
        {
            // The red wink shows only while preparing and failing; a caller that changes the state
            // must set it before this call.
            _towerPowerCloud.SetRedWinkVisible(!runeProgressSuccess && altarState == AltarState.PREPARE_SPELL);
        }
        _isLastRuneProgressSuccess = runeProgressSuccess;
    }

    public override void LocalUpdate()
    {
        base.LocalUpdate();

        if (!_initialized || _battleController.State != Battle.BattleState.PLAY)
        {
            return;
        }

        if (altarState == AltarState.PREPARE_SPELL)
        {
            if (Element != ElementType.EMPTY)
            {
                // This is the cost for this frame. If the soldiers cannot cover it, nothing is
                // paid and progress stalls, so a full rune takes RUNE_PROGRESS_TIME seconds of
                // unbroken payment.
                float minimalRuneProgressDamage = Battle.BattleConstants.RUNE_PROGRESS_PRICE_SEC * Time.deltaTime;

                bool isSuccessRuneProgress = false;
                if (SoldierCount >= minimalRuneProgressDamage)
                {
                    isSuccessRuneProgress = true;
                    SetSoldierCount(SoldierCount - minimalRuneProgressDamage, false);

                    SetRuneProgress(runeProgressRatio + (Time.deltaTime / Battle.BattleConstants.RUNE_PROGRESS_TIME));
                    if (runeProgressRatio >= 1)
                    {
                        SetAltarState(AltarState.WAIT_USE_SPELL);
                    }
                }

                if (isSuccessRuneProgress != _isLastRuneProgressSuccess)
                {
                    SetIsSuccessRuneProgress(isSuccessRuneProgress);
                }
            }
        }
    }

    public override TowerType GetTowerType()
    {
        return TowerType.ALTAR;
    }

    protected override void Update()
    {
        base.Update();

        if (_visualAltarProgress != runeProgressRatio)
        {
            // The speed is recomputed from the remaining gap every frame, so the display slows as
            // it closes in. A gap of 0.6 with deltaTime 0.02 gives a speed of 2 and a step of
            // 0.04.
            float speedVisualAltarProgress = Math.Abs(runeProgressRatio - _visualAltarProgress) / 0.3f;
            _visualAltarProgress = Mathf.MoveTowards(_visualAltarProgress, runeProgressRatio, speedVisualAltarProgress * Time.deltaTime);
        }
        if (_altarTowerCustomize != null)
        {
            _altarTowerCustomize.SetProgress(_visualAltarProgress);
        }
    }

}
