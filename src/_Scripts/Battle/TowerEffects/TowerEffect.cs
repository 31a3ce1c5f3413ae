/*
 * Holds one tower effect as a type and a float value. Only MAGIC_PROTECT counts as temporary.
 */
using UnityEngine;

public class TowerEffect
{
	public TowerEffectType effectType;
		public float effectValue;

		public TowerEffect(TowerEffectType type, float value)
		{
			effectType = type;
			effectValue = value;
		}

		public bool IsTemporaryEffect()
		{
			return effectType == TowerEffectType.MAGIC_PROTECT;
		}
}
