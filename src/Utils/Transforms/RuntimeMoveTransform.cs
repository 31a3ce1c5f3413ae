/*
 * Each frame while isWork is set, the base update runs first. The serialized transform is then
 * placed at the point between firstPosition and secondPosition given by the inherited
 * currentRatioValue.
 */
using UnityEngine;

namespace Utils.Transforms
{
    public class RuntimeMoveTransform : RuntimeTransform
    {
        public bool localPosition = true;

        [SerializeField]
        private Transform _selectedTransform;

        public Vector3 firstPosition;
        public Vector3 secondPosition;

        protected Vector3 currPosition;

        protected override void Update()
        {
            if (!isWork)
            {
                return;
            }
            base.Update();
            currPosition = Vector3.Lerp(firstPosition, secondPosition, currentRatioValue);
            if (_selectedTransform != null)
            {
                // When localPosition is set, the point is written in parent-relative coordinates;
                // otherwise the same vector is written as a world position.
                if (localPosition)
                {
                    _selectedTransform.localPosition = currPosition;
                }
                else
                {
                    _selectedTransform.position = currPosition;
                }
            }
        }
    }
}
