using System.Collections;
using UnityEngine;

/// <summary> A particle effect whose emission is switched on and off, and that destroys itself once its last particles have lived out. </summary>
public class ParticleTemporaryEffect : MonoBehaviour
{
    private ParticleSystem[] _particleSystems;

    private void Awake()
    {
        _particleSystems = GetComponentsInChildren<ParticleSystem>(true);
    }

    public void SetEmissionState(bool value)
    {
        if (value)
        {
            StopAllCoroutines();
        }
        for (int i = 0; i < _particleSystems.Length; i++)
        {
            _particleSystems[i].enableEmission = value;
        }
    }

    public void DestroyEffect()
    {
        SetEmissionState(false);
        StartCoroutine(DestroyAfterParticlesDie());
    }

    private IEnumerator DestroyAfterParticlesDie()
    {
        float lifetime = 0f;
        for (int i = 0; i < _particleSystems.Length; i++)
        {
            lifetime = Mathf.Max(lifetime, _particleSystems[i].startLifetime);
        }
        yield return new WaitForSeconds(lifetime);
        Destroy(gameObject);
    }
}
