/*
 * Fades the alpha of the cached sprite renderers and UI graphics. Each working frame, after the
 * base update, alpha is interpolated between firstAlphaRatio and secondAlphaRatio by the inherited
 * currentRatioValue. Two setup calls start a single non-looping pass from the ratio 0: one between
 * two given alphas, one from the current alpha to a target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Utils.Transforms
{
	public class RuntimeChangeAlpha : CachedRenderersRuntimeTransform
	{
		public float firstAlphaRatio;

		public float secondAlphaRatio;

		public float currAlphaRatio;

		protected override void Update()
		{
			if (!isWork)
			{
				return;
			}
			base.Update();
			float value = Mathf.Lerp(firstAlphaRatio, secondAlphaRatio, currentRatioValue);
			ApplyAlphaValue(value);
		}

		public void ApplyAlphaValue(float value)
		{
			// Clamping keeps the stored and applied alpha within 0 to 1, so 1.3 becomes 1; only
			// the alpha channel is replaced and RGB is kept.
			currAlphaRatio = Mathf.Clamp01(value);
			if (_spriteRenderers == null && _graphics == null)
			{
				return;
			}
			if (_spriteRenderers != null && _spriteRenderers.Length > 0)
			{
				for (int i = 0; i < _spriteRenderers.Length; i++)
				{
					if (_spriteRenderers[i] != null)
					{
						Color color = _spriteRenderers[i].color;
						color.a = currAlphaRatio;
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
						Color color = _graphics[i].color;
						color.a = currAlphaRatio;
						_graphics[i].color = color;
					}
				}
			}
		}

		public void InitializePass(float startAlpha, float endAlpha, float time)
		{
			isWork = true;
			passCount = 1;
			loop = false;
			firstAlphaRatio = startAlpha;
			secondAlphaRatio = endAlpha;
			timeChange = time;
			currentRatioValue = 0f;
			moveToSecondPoint = true;
		}

		public void MoveToValuePass(float targetRatio, float time)
		{
			isWork = true;
			passCount = 1;
			loop = false;
			// Starting from the last applied alpha lets the fade continue without a visible jump.
			firstAlphaRatio = currAlphaRatio;
			currentRatioValue = 0f;
			secondAlphaRatio = targetRatio;
			timeChange = time;
			moveToSecondPoint = true;
		}
	}
}
