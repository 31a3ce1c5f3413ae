/*
 * Produces a ratio that ping-pongs between 0 and 1, taking timeChange seconds per pass, for
 * subclasses to map onto a property. Each time the ratio reaches an end counts as one pass. With
 * loop off, the ratio stops at that end once passCount reaches zero.
 */
using UnityEngine;

namespace Utils.Transforms
{
	public class RuntimeTransform : MonoBehaviour
	{
		public bool isWork = true;

		public int passCount;

		public bool loop = true;

		[Range(0f, 1f)]
		public float currentRatioValue;

		public float timeChange = 1f;

		public bool moveToSecondPoint = true;

		protected virtual void Awake()
		{
		}

		protected virtual void Update()
		{
			if (!isWork)
			{
				return;
			}
			if (moveToSecondPoint)
			{
				currentRatioValue += Time.deltaTime / timeChange;
				if (currentRatioValue > 1f)
				{
					// Overshoot reflects off the end: a ratio of 1.1 becomes 0.9 and the direction
					// flips, and 640 mirrors this at 0.
					currentRatioValue = 2f - currentRatioValue;
					moveToSecondPoint = false;
					if (passCount > 0)
					{
						passCount--;
					}
					if (!loop && passCount <= 0)
					{
						currentRatioValue = 1f;
						isWork = false;
					}
				}
			}
			else
			{
				currentRatioValue -= Time.deltaTime / timeChange;
				if (currentRatioValue < 0f)
				{
					currentRatioValue = 0f - currentRatioValue;
					moveToSecondPoint = true;
					if (passCount > 0)
					{
						passCount--;
					}
					if (!loop && passCount <= 0)
					{
						currentRatioValue = 0f;
						isWork = false;
					}
				}
			}
		}

		protected virtual void LateUpdate()
		{
		}

		/// <summary>
		/// Restarts a finite run from 0. For example, with 2 passes the ratio climbs to 1, falls
		/// back, and stops at 0.
		/// </summary>
		public void InitializePasses(int passCount)
		{
			this.passCount = passCount;
			this.currentRatioValue = 0f;
			this.moveToSecondPoint = true;
			this.isWork = true;
			this.loop = false;
		}
	}
}
