/*
 * Holds effect prefabs assigned in the Inspector and looks up the per-element and per-rune prefabs
 * by using the enum value as an array index.
 */
using UnityEngine;
using Battle.Runes;

public class EffectsCollectionComponent : MonoBehaviour
{
    public GameObject[] transformTowerEffects;
    public GameObject[] useRuneEffect;
    public GameObject[] collectSphereRuneEffects;
    public ParticleTemporaryEffect magicShieldEffectBig;
    public ParticleTemporaryEffect magicShieldEffectSmall;
    public PooledEffect towerAttentionEffect;
    /// <summary>
    /// An enum value outside the array returns null instead of throwing; with 3 entries, a value of
    /// 5 gives null.
    /// </summary>
    public GameObject GetTowerTransformEffectPrefab(ElementType element)
    {
        int ind = (int)element;
        if (ind < 0 || ind >= transformTowerEffects.Length)
            return null;
        return transformTowerEffects[ind];
    }
    public GameObject GetRuneApplyEffectPrefab(RuneType runeType)
    {
        int ind = (int)runeType;
        if (ind < 0 || ind >= useRuneEffect.Length)
            return null;
        return useRuneEffect[ind];
    }
}
