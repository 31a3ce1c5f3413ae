/*
 * While isWork is set, each Update runs the base Update and then blends firstColor toward
 * secondColor by currentRatioValue, scales the alpha by alphaScale, stores the result in currColor
 * and applies it to every cached renderer; SetColorToDefaultState goes back to firstColor.
 */
using UnityEngine;

namespace Utils.Transforms
{
	public class RuntimeColorChanger : CachedRenderersRuntimeTransform
	{
		public Color firstColor = Color.white;

		public Color secondColor = Color.white;

		public Color currColor = Color.white;

		public float alphaScale = 1f;

		protected override void Update()
		{
			if (!isWork)
			{
				return;
			}
			base.Update();
			ApplyColor(Color.Lerp(firstColor, secondColor, currentRatioValue));
		}

		public void SetActive(bool value)
		{
			gameObject.SetActive(value);
		}

		public void SetColorToDefaultState()
		{
			currentRatioValue = 0f;
			moveToSecondPoint = true;
			ApplyColor(firstColor);
		}

		private void ApplyColor(Color color)
		{
			color.a *= alphaScale;
			currColor = color;
			SetColorToAllRenderers(currColor);
		}
	}
}
