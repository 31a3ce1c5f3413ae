/*
 * Adds to the ping-pong ratio driver a cache of child SpriteRenderers and MaskableGraphics, so
 * that subclasses can tint all of them in one call. The arrays are filled in the inspector, or
 * refilled in Awake when searchRenderersInAwake is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Utils.Transforms
{
	public class CachedRenderersRuntimeTransform : RuntimeTransform
	{
		[SerializeField]
		protected SpriteRenderer[] _spriteRenderers;

		[SerializeField]
		protected MaskableGraphic[] _graphics;

		public bool searchRenderersInAwake = true;

		protected override void Awake()
		{
			base.Awake();
			if (searchRenderersInAwake)
			{
				// By default, GetComponentsInChildren includes this object's own components and
				// skips inactive children, and the result replaces whatever the inspector
				// assigned.
				_spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
				_graphics = GetComponentsInChildren<MaskableGraphic>();
			}
		}

		protected void SetColorToAllRenderers(Color color)
		{
			if (_spriteRenderers == null && _graphics == null)
			{
				return;
			}

			if (_spriteRenderers != null && _spriteRenderers.Length > 0)
			{
				for (int i = 0; i < _spriteRenderers.Length;i++)
				{
					// Null entries are skipped, so components destroyed after caching do not
					// throw.
					if (_spriteRenderers[i] != null)
					{
						_spriteRenderers[i].color = color;
					}					
				}
			}
			if (_graphics != null && _graphics.Length > 0)
			{
				for (int i = 0; i < _graphics.Length; i++)
				{
					if (_graphics[i] != null)
					{
						_graphics[i].color = color;
					}
				}
			}
		}
	}
}
