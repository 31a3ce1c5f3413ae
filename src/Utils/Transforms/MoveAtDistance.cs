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
			Vector3 p = transform.position;
			float speed = Mathf.Min(Vector3.Distance(_startPosition, _endPosition) / moveTime, maxMoveSpeed);
			Vector3 p2 = Vector3.MoveTowards(p, _endPosition, speed * Time.deltaTime);
			transform.position = p2;
			if (stopWhenArrive && p2 == _endPosition)
			{
				enabled = false;
			}
		}
	}
}
