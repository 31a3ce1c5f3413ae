/*
 * A floating battle message that rises 0.1 units per second. InitializeShotData shows the icon and
 * text at full opacity and starts a one-second timer. After that, both fade out over about a
 * second and the object goes back to its PopMessagePool, or is destroyed if it has none.
 */
using UnityEngine;
using System.Collections;

public class PopBattleInformation : CachedTransform
{
	[SerializeField]
	private SpriteRenderer _icon;
	[SerializeField]
	private TextMesh _text;

	private PopMessagePool _pool;
	private float _beforeHideTimer;
	private Vector3 _lastPosition;
	private Color _textColor;
	private Color _imageColor;

	public void SetPool(PopMessagePool pool)
	{
		_pool = pool;
	}

	public void InitializeShotData(int flagType, string message)
	{
		_icon.enabled = true;
		_text.text = message;

		_lastPosition = cachedTransform.position;
		_textColor = Color.white;
		_imageColor = Color.white;
		_text.color = _textColor;
		_icon.color = _imageColor;
		_beforeHideTimer = 1.0f;
	}


	#region Engine methods
	// Use this for initialization
	void Awake()
	{
		_text.text = string.Empty;
		_icon.enabled = false;
	}

	

	// Update is called once per frame
	void Update()
	{
		if(_beforeHideTimer > 0.0f)
		{
			_beforeHideTimer -= Time.deltaTime;

			if(_beforeHideTimer <= 0.0f)
			{
				StartCoroutine(HideAndReturnToPool());
			}
		}

		// The message keeps rising during the fade, because Update runs throughout.
		_lastPosition.y += 0.1f * Time.deltaTime;
		cachedTransform.position = _lastPosition;
	}
	#endregion

	private IEnumerator HideAndReturnToPool()
	{
		while(_textColor.a > 0.0f)
		{
			_textColor.a -= Time.deltaTime;
			_imageColor.a -= Time.deltaTime;
			_text.color = _textColor;
			_icon.color = _imageColor;

			yield return null;
		}

		// The pool is set by PopMessagePool.GetFromPool; instances obtained any other way are
		// destroyed instead.
		if(_pool != null)
		{
			_pool.Put(this);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
