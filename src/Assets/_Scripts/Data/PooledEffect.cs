/*
 * Lets a particle effect hand itself back to a pool once all its particles have died. Enabling
 * starts a coroutine that checks the main particle system twice a second. When nothing is alive,
 * it calls ReturnToPool, which gives the object to the pool set by SetPool, or destroys it if none
 * was set.
 */
using System.Collections;
using UnityEngine;

public class PooledEffect : CachedTransform
{
    private AutoInstantiateEffectPool _poolToReturn;

    [HideInInspector] public ParticleSystem mainParticleSystem;
    protected ParticleSystem[] _allParticleSystems;
    public bool inPool = false;
    protected Transform _effectsContainer;

    public void SetPool(AutoInstantiateEffectPool pool)
    {
        _poolToReturn = pool;
    }

    public void SetStartColorForAllParticles(Color color)
    {
        for (int i = 0; i < _allParticleSystems.Length; i++)
        {
            _allParticleSystems[i].startColor = color;
        }
    }

    public void ReturnToPool()
    {
        if (inPool)
            return;
        if (_poolToReturn != null)
            _poolToReturn.Put(this);
        else
            Destroy(gameObject);
        // Stopping coroutines here ends the polling loop even when ReturnToPool is called
        // directly.
        StopAllCoroutines();
    }

    public void MoveToEffectsContainer()
    {
        cachedTransform.SetParent(_effectsContainer);
    }

    void OnEnable()
    {
        StartCoroutine(CheckReturnToPool());
    }

    protected virtual void Awake()
    {
        mainParticleSystem = GetComponent<ParticleSystem>();
        _allParticleSystems = GetComponentsInChildren<ParticleSystem>();

        // Effects are parented under a scene object named Effects, which is created on first use
        // if the scene lacks one.
        var effectContainerObject = GameObject.Find("Effects");
        if (effectContainerObject == null)
            effectContainerObject = new GameObject("Effects");
        _effectsContainer = effectContainerObject.transform;
    }

    protected virtual IEnumerator CheckReturnToPool()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            if (!mainParticleSystem.IsAlive(true))
            {
                ReturnToPool();
                break;
            }
        }
    }
}
