/*
 * Drives a scripted tutorial tower that starts as a fire tower with a fixed 25-count garrison, a
 * hidden fire cloud and the spark and glow effects switched off. ShowLightningAnim plays a
 * frame-by-frame destruction sequence and then turns on the light and glow color changers. An
 * outside caller sets step 1, which halves the glow. LocalUpdate then watches the fire count, and
 * once it drops to 1 or less it runs step 2. Step 2 stops the sparks, plays smoke, zeroes the
 * tower's values, fades the glow out and hides the cloud after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utils.Transforms;

public class TutorialFireTreeTower : SpecialTower
{
    /// <summary>
    /// Serves both as the starting count and as the divisor for the cloud's fill ratio.
    /// </summary>
    private const float START_FIRE_COUNT = 25;

    [SerializeField]
    private GameObject[] _destroyerTreeParts;
    [SerializeField]
    private SpriteRenderer _selectedSprite;

    [SerializeField] private RuntimeColorChanger _lightRuntimeColorChanger;
    [SerializeField] private RuntimeColorChanger _glowRuntimeColorChanger;

    [SerializeField] private ParticleSystem _smokeParticleSystem;
    [SerializeField] private ParticleSystem _sparkParticleSystem;

    /// <summary>
    /// Step 2 can only be reached automatically from step 1, so SetStep(1) must be called first.
    /// </summary>
    private int _eventStep;

    /// <summary>
    /// Never reset, so a repeat ShowLightningAnim call skips the part loop and only runs its final
    /// effects.
    /// </summary>
    public int destroyAnimStep { get; private set; }

    private float _currDestroyAnimTime;

    public float foggingAlpha;

    private Battle.InitializeData.SpecialInitializeData _initdata;

    public override void InitializeTower(Battle.InitializeData.TowerInitializeData towerInitData)
    {
        // The passed init data is ignored, and the tower is always built from this local data. The
        // local copy is kept so SetStep(2) can modify it and apply it again.
        _initdata = new Battle.InitializeData.SpecialInitializeData(0, 1, cachedTransform.position, START_FIRE_COUNT, 0);
        base.InitializeTower(_initdata);
        
        if (_sparkParticleSystem != null)
        {
            // Sparks stay off until the lightning sequence reaches its second part.
            _sparkParticleSystem.enableEmission = false;
        }
        if (_glowRuntimeColorChanger != null)
        {
            _glowRuntimeColorChanger.SetActive(false);
        }

        if (_towerPowerCloud != null)
        {
            _towerPowerCloud.SetElementAndLevel(ElementType.FIRE, 2);
            SetVisibleCloud(false);
        }

        SortingRenderersOrder sortOrder = GetComponentInChildren<SortingRenderersOrder>();
        if (sortOrder != null)
        {
            sortOrder.UpdateSpritesOrder();
        }
    }

    public override void SetSelected(bool value, bool isSingleTarget = false)
    {
        base.SetSelected(value, isSingleTarget);
        if (_selectedSprite != null)
            _selectedSprite.enabled = value;
    }

    public override void SetSoldierCount(float newCount, bool instantlyUpdateUI = false)
    {
        base.SetSoldierCount(newCount, instantlyUpdateUI);

        if(_towerPowerCloud != null)
            _towerPowerCloud.SetCountRatio(SoldierCount / START_FIRE_COUNT);
    }

    public void ShowLightningAnim()
    {
        StartCoroutine(LightningAnim());
    }

    /// <summary>
    /// With three parts, it hides part 0 and shows part 1, then hides part 1, enables sparks and
    /// shows part 2, then hides part 2. It waits 0.09 s after each of these, so no part is left
    /// visible at the end.
    /// </summary>
    private IEnumerator LightningAnim()
    {
        while (destroyAnimStep < _destroyerTreeParts.Length)
        {
            _destroyerTreeParts[destroyAnimStep].SetActive(false);
            destroyAnimStep++;
            if (destroyAnimStep == 2)
            {
                _sparkParticleSystem.enableEmission = true;
            }

            if (destroyAnimStep < _destroyerTreeParts.Length)
            {
                _destroyerTreeParts[destroyAnimStep].SetActive(true);
            }
            yield return new WaitForSeconds(0.09f);
        }

        if(_lightRuntimeColorChanger!=null)
            _lightRuntimeColorChanger.isWork = true;
        if (_glowRuntimeColorChanger != null)
        {
            _glowRuntimeColorChanger.isWork = true;
            _glowRuntimeColorChanger.SetActive(true);
        }

        // Refills to 25 so the cloud ratio returns to 1 after the sequence.
        SetSoldierCount(START_FIRE_COUNT);
    }

    public void SetStep(int step)
    {
        _eventStep = step;

        if (step == 1)
        {
            if (_glowRuntimeColorChanger != null)
            {
                _glowRuntimeColorChanger.alphaScale = 0.5f;
            }
        }
        else if (step == 2)
        {
            _sparkParticleSystem.enableEmission = false;

            _smokeParticleSystem.Play();
            // Reuses the stored init data with player and count zeroed, then applies it through
            // UpdateTowerValues.
            _initdata.playerID = 0;
            _initdata.soldiersCount = 0;
            UpdateTowerValues(_initdata);

            StartCoroutine(DestroyCloudAfterDelay());

            if (_glowRuntimeColorChanger != null)
            {
                _glowRuntimeColorChanger.moveToSecondPoint = true;
                // The glow moves once to fully transparent white instead of looping.
                var alphaColor = Color.white;
                alphaColor.a = 0f;
                _glowRuntimeColorChanger.secondColor = alphaColor;
                _glowRuntimeColorChanger.loop = false;
            }
            if (_lightRuntimeColorChanger != null)
            {
                _lightRuntimeColorChanger.isWork = true;
                _lightRuntimeColorChanger.moveToSecondPoint = false;
            }
        }
    }

    public override void LocalUpdate()
    {
        base.LocalUpdate();

        if (Element == ElementType.FIRE)
        {
            // Runs only once, because SetStep(2) moves _eventStep off 1.
            if (SoldierCount <= 1 && _eventStep == 1)
            {
                SetStep(2);
            }

        }
    }

    private IEnumerator DestroyCloudAfterDelay()
    {
        yield return new WaitForSeconds(0.5f);
        SetVisibleCloud(false);
    }

}
