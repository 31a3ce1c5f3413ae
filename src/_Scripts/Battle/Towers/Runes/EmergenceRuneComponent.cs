/*
 * Drives one rune sphere on the battlefield. Initialize binds it to an EmergencyRune and tints its
 * sprites by element, and the caller ticks UpdateAliveTime each frame. Destroy plays the collect
 * sequence once, and the object removes itself half a second later.
 */
using UnityEngine;
using System.Collections;
using Utils.Transforms;

namespace Battle.Runes
{
	public class EmergenceRuneComponent : ClickedElement
	{
		#region Properties
		[SerializeField]
		private SpriteRenderer _iconSpriteRenderer;
		[SerializeField]
		private SpriteRenderer _sphereGlowRenderer;

		
		[SerializeField]
		private Sprite[] _elementSprites;

		[SerializeField]
		private RuntimeScaleTransform _sphereScaleTransform;
		[SerializeField]
		private RuntimeMoveTransform _moveSphereTransform;

		[SerializeField]
		private RuntimeChangeAlpha _groundLightAlphaChanger;

		private ElementType _element;

		public EmergencyRune emergencyRune;
		public bool isDestroyed{get; private set;}
		private float _currAlpha = 1;

		public float aliveTime{get; private set;}
		private RuntimeChangeAlpha _sphereAlphaBlinking;
		#endregion


		public void Initialize(EmergencyRune rune, ElementType element)
		{
			_element = element;

			if(rune == null)
			{
				return;
			}

			emergencyRune = rune;
			// Kept half a second shorter than the rune's own time, the same half second
			// DestroyAfterTime waits; for example, a rune time of 10 gives 9.5.
			aliveTime = rune.aliveTime - 0.5f;


			int elementIndex = (int)element;
			// Elements past the end of _elementSprites leave the icon sprite unchanged.
			if(_iconSpriteRenderer != null && elementIndex < _elementSprites.Length)
			{
				_iconSpriteRenderer.sprite = _elementSprites[elementIndex];
			}
			if(_groundLightAlphaChanger != null)
			{
				SpriteRenderer groundLightRenderer = _groundLightAlphaChanger.GetComponent<SpriteRenderer>();
				if(groundLightRenderer != null)
				{
					groundLightRenderer.color = ElementValues.GetColorByElement(element);
				}
			}
			if(_sphereGlowRenderer != null)
			{
				_sphereGlowRenderer.color = ElementValues.GetColorByElement(element);
			}
		}


		public void UpdateAliveTime(float deltaTime)
		{
			aliveTime -= deltaTime;
			// Blinking is switched on once, on the first tick that drops below 4 seconds; it needs
			// the RuntimeChangeAlpha that Awake looks up on the icon renderer.
			if(aliveTime < 4.0f && _sphereAlphaBlinking != null && ! _sphereAlphaBlinking.isWork)
			{
				_sphereAlphaBlinking.isWork = true;
			}
		}

		public void SetPosition(Vector3 position)
		{
			transform.position = position;
			// Each call adds another SortingRenderersOrder component to this object.
			SortingRenderersOrder sortingRenderers = gameObject.AddComponent<SortingRenderersOrder>();
			sortingRenderers.UpdateSpritesOrder();
		}

		public void Destroy()
		{
			// The isDestroyed flag turns repeat calls into no-ops, so the effect and the coroutine
			// start only once.
			if(isDestroyed)
			{
				return;
			}

			isDestroyed = true;

			if(_sphereScaleTransform != null)
			{
				_sphereScaleTransform.isWork = true;
			}
			if(_moveSphereTransform != null)
			{
				_moveSphereTransform.isWork = false;
			}

			if(_groundLightAlphaChanger != null)
			{
				// Starts the ground light fade from its current ratio down to 0.0f, not from full
				// alpha.
				_groundLightAlphaChanger.InitializePass(_groundLightAlphaChanger.currAlphaRatio, 0.0f, 0.3f);
			}


			StartCoroutine("DestroyAfterTime");

			// additional effect
			int elementIndex = (int)_element;
			GameObject[] collectSphereRuneEffects = BattleFactory.Instance.effectPrefabCollection.collectSphereRuneEffects;
			if(collectSphereRuneEffects != null && elementIndex < collectSphereRuneEffects.Length && collectSphereRuneEffects[elementIndex] != null)
			{
				GameObject effectObject = GameObject.Instantiate(collectSphereRuneEffects[elementIndex]);
				if(_moveSphereTransform != null)
				{
					effectObject.transform.position = _moveSphereTransform.transform.position;
				}
				else
				{
					// Without a moving sphere, the effect spawns 0.05 units above the rune's own
					// position.
					effectObject.transform.position = transform.position + 0.05f * Vector3.up;
				}
			}

			// turn off collider
			CircleCollider2D collider = GetComponent<CircleCollider2D>();
			if(collider != null)
			{
				// With an argument this resolves to UnityEngine.Object.Destroy, not to this
				// class's parameterless Destroy.
				Destroy(collider);
			}
		}

		#region Engine methods

		// Use this for initialization
		void Awake()
		{
			_sphereAlphaBlinking = _iconSpriteRenderer.GetComponent<RuntimeChangeAlpha>();
		}
		
		// Update is called once per frame
		void Update()
		{
		}
		#endregion

		private IEnumerator DestroyAfterTime()
		{
			yield return new WaitForSeconds(0.5f);

			Destroy(gameObject);
		}
	}
}
