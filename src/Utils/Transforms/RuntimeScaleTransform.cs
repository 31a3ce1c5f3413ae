/*
 * Maps the base class's ping-pong ratio to a uniform scale. Update interpolates currentScaleRatio
 * between firstScaleRatio and secondScaleRatio, and LateUpdate writes it to _selectedTransform,
 * which falls back to this object's own transform.
 */
using UnityEngine;

namespace Utils.Transforms
{
	public class RuntimeScaleTransform : RuntimeTransform
	{
		[SerializeField]
		protected Transform _selectedTransform;

		public float firstScaleRatio;

		public float secondScaleRatio;

		public float currentScaleRatio;

		protected override void Awake()
		{
			base.Awake();
			if (_selectedTransform == null)
			{
				_selectedTransform = gameObject.transform;
			}
		}

		protected override void Update()
		{
			if (!isWork)
			{
				return;
			}
			base.Update();
			// Mathf.Lerp clamps the ratio to 0..1; for example, with 1 and 2 as the ends and a
			// ratio of 0.25, the scale is 1.25.
			currentScaleRatio = Mathf.Lerp(firstScaleRatio, secondScaleRatio, currentRatioValue);
		}

		protected override void LateUpdate()
		{
			if (!isWork)
			{
				return;
			}
			base.LateUpdate();
			if (_selectedTransform != null)
			{
				_selectedTransform.localScale = new Vector3(currentScaleRatio, currentScaleRatio, currentScaleRatio);
			}
		}
	}
}
