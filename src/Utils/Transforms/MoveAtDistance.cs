/*
 * Moves this transform at a constant speed from where it stood at Awake toward a target. The
 * target is fixed at Awake as start plus offset, or as endPosition when offset is zero. The script
 * can disable itself on arrival.
 */
using UnityEngine;

namespace Utils.Transforms
{
	public class MoveAtDistance : MonoBehaviour
	{
		public bool stopWhenArrive = true;

		public Vector3 endPosition;

		public Vector3 offset;

		public float moveTime = 1f;

		public float maxMoveSpeed = float.MaxValue;

		private Vector3 _startPosition;

		private Vector3 _endPosition;

		private bool _isMoveToTarget;

		private void Awake()
		{
			_startPosition = transform.position;
			if (!offset.Equals(Vector3.zero))
			{
				_endPosition = _startPosition + offset;
			}
			else
			{
				_endPosition = endPosition;
			}
		}

		private void LateUpdate()
		{
			// Speed covers the whole start-to-end distance in moveTime seconds, capped by
			// maxMoveSpeed; e.g. 10 units over 2 seconds gives 5 units per second.
			float speed = Mathf.Min(Vector3.Distance(_startPosition, _endPosition) / moveTime, maxMoveSpeed);
			Vector3 newPosition = Vector3.MoveTowards(transform.position, _endPosition, speed * Time.deltaTime);
			transform.position = newPosition;
			if (stopWhenArrive && newPosition == _endPosition)
			{
				enabled = false;
			}
		}
	}
}
