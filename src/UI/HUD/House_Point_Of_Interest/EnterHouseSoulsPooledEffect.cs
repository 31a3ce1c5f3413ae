/*
 * Tints a pooled particle effect with the attacking and defending elements' colours and sets the
 * emission rate of its two soul emitters from the number of soldiers that died. Awake caches the
 * emission modules that SetSoulsElements later writes through, so SetSoulsElements has to be
 * called after Awake has run.
 */
using UnityEngine;
using System.Collections;
using Utils;

public class EnterHouseSoulsPooledEffect : PooledEffect
{
    [SerializeField]
    private ParticleSystem _defenciveSouls;

    [SerializeField]
    private ParticleSystem _attackSouls;

    private ParticleSystem.EmissionModule _attackEmission;
    private ParticleSystem.EmissionModule _defenciveEmission;

    public void SetSoulsElements(ElementType attack, ElementType defence, float soldiersDie)
    {
        mainParticleSystem.startColor = ElementValues.GetColorByElement(attack);

        _attackSouls.startColor = ElementValues.GetColorByElement(attack);

        _defenciveSouls.startColor = ElementValues.GetColorByElement(defence);


        // The divisor grows with the death count, so the rate rises more slowly for large counts:
        // 10 deaths gives about 6.7, 30 gives 10 and 60 gives 15.
        float emission = soldiersDie / 1.5f;

        if (soldiersDie > 50)
        {
            emission = soldiersDie / 4f;
        }
        else if (soldiersDie > 20)
        {
            emission = soldiersDie / 3f;
        }

        // The same constant rate goes to both emitters, so both soul streams emit at the same
        // rate.
        ParticleSystem.MinMaxCurve emissionRate = emission;

        _defenciveEmission.rateOverTime = emissionRate;
        _attackEmission.rateOverTime = emissionRate;
    }

    protected override void Awake()
    {
        base.Awake();

        _attackEmission = _attackSouls.emission;
        _defenciveEmission = _defenciveSouls.emission;
    }

    /// <summary>
    /// The override only waits 1.5 seconds.
    /// </summary>
    protected override IEnumerator CheckReturnToPool()
    {
        yield return new WaitForSeconds(1.5f);        
    }
}
