/*
 * Spins the object about z at rotateSpeed degrees per second, starting from its rotation at Start.
 */
using UnityEngine;

namespace Utils.Transforms
{
	public class RotateIfVisible : CachedTransform
	{
		public float rotateSpeed = 40f;

		private Vector3 _lastRotationAngle;

		private void Start()
		{
			_lastRotationAngle = cachedTransform.rotation.eulerAngles;
		}

		private void Update()
		{
			if (gameObject.activeSelf)
			{
				// The spin is scaled by frame time: at 40 with 0.5 s elapsed, z grows by 20
				// degrees.
				_lastRotationAngle.z += rotateSpeed * Time.deltaTime;
                cachedTransform.rotation = Quaternion.Euler(_lastRotationAngle);
			}
		}
	}
}
