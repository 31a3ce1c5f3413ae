/*
 * Displays one TowerEffect as an icon and a number label. Initialize must run first: it keeps the
 * effect, using an UNKNOWN effect of 0 in place of null, then picks the sprite, hides the label
 * and formats it. SetEffectValue later rewrites that same effect object and the label.
 */
using UnityEngine;

public class TowerEffectComponent : CachedTransform
{
	[SerializeField]
	private SpriteRenderer _icon;

	[SerializeField]
	private TextMesh _text;

	[SerializeField]
	private Sprite[] _effectsCollection;

	private TowerEffect _effect;

	public void SetEffectValue(float value)
	{
		if(_effect == null)
		{
			return;
		}

		// The stored TowerEffect is a shared reference, so anything else holding it sees the new
		// value.
		_effect.effectValue = value;

		SetTextFieldValue(value);
	}

	public void Initialize(TowerEffect effect)
	{
		_effect = effect;
		if(_effect == null)
		{
			_effect = new TowerEffect(TowerEffectType.UNKNOWN, 0);
		}

		// Out-of-range enum values clamp to the first or last sprite; for example, 7 with five
		// sprites gives index 4.
		int effectIndex = Mathf.Clamp((int)_effect.effectType, 0, _effectsCollection.Length - 1);
		_icon.sprite = _effectsCollection[effectIndex];

		SetVisibleText(false);
		SetTextFieldValue(_effect.effectValue);
	}

	public float GetEffectValue()
	{
		if(_effect == null)
		{
			return 0;
		}
		return _effect.effectValue;
	}

	public TowerEffectType GetEffectType()
	{
		if(_effect == null)
		{
			return TowerEffectType.UNKNOWN;
		}

		return _effect.effectType;
	}

	public void SetVisibleText(bool value)
	{
		if(_text != null && (_effect.effectType != TowerEffectType.MAGIC_PROTECT))
		{
			_text.gameObject.SetActive(value);
		}
	}

	public TowerEffect GetTowerEffect()
	{
		return _effect;
	}

	private void SetTextFieldValue(float value)
	{
		string strValue = null;
		float remainder = value - Mathf.Floor(value);

		bool isMagicShield = _effect.effectType ==  TowerEffectType.MAGIC_PROTECT || _effect.effectType == TowerEffectType.SOULS_SHIELD;
		if(isMagicShield)
		{
			strValue = Mathf.CeilToInt(_effect.effectValue).ToString();
		}
		else
		{
			// Precision drops as the value grows: 0.5 shows 0.50, 2.34 shows 2.3 and 15.6 shows
			// 16.
			if(_effect.effectValue < 1.0f)
			{
				strValue = _effect.effectValue.ToString("f2");
			}
			else if(_effect.effectValue < 10.0f)
			{
				strValue = _effect.effectValue.ToString("f1");
			}
			else
			{
				strValue = _effect.effectValue.ToString("f0");
			}
		}


		_text.text = strValue;
	}
}
