/*
 * A pooled footprint sprite that starts fully transparent and runs two passes of its
 * RuntimeChangeAlpha. A coroutine then returns it to FootprintInstantiatePool.
 */
using UnityEngine;
using System.Collections;

public class FootprintComponent : CachedTransform
{
	#region Properties
	private SpriteRenderer _sprite;
	private Utils.Transforms.RuntimeChangeAlpha _alphaChanger;
	private Animator _animator;
	#endregion


	#region Engine methods

	// Use this for initialization
	void Awake()
	{
		_sprite = GetComponent<SpriteRenderer>();
		_alphaChanger = GetComponent<Utils.Transforms.RuntimeChangeAlpha>();
	}
	#endregion


	public void SetColor(Color color)
	{
		if(_sprite != null)
		{
			_sprite.color = color;
		}
	}

	public void ShowAndHide(Color color, float delay)
	{
		color.a = 0.0f;
		SetColor(color);

		StartCoroutine(HideAndReturnToPool(delay));

		_alphaChanger.moveToSecondPoint = true;
		_alphaChanger.passCount = 2;
		_alphaChanger.isWork = true;
	}

	private IEnumerator HideAndReturnToPool(float delay)
	{
		// Waits the delay plus one timeChange per alpha pass. For example, a delay of 1 with
		// timeChange 0.5 waits 2 seconds.
		yield return new WaitForSeconds(delay + 2.0f * _alphaChanger.timeChange);

		FootprintInstantiatePool.Instance.Put(this);
	}
}
