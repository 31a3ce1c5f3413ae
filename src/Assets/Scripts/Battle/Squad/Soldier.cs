/*
 * Holds one soldier sprite inside a squad, along with its element, size class and slot index. The
 * owner passes in the squad state and its progress each frame. UpdateLocalPosition then moves the
 * soldier out from the squad centre on EXIT, jitters it around its slot on MOVE, and pulls it
 * toward the centre on ENTER. Separate calls set the sprite alpha, the facing direction,
 * visibility and sorting order.
 */
using UnityEngine;

namespace Battle.Squad
{
    public class Soldier : CachedTransform
    {
        [SerializeField]
        private ElementType _element;
        public ElementType Element
        {
            get { return _element; }
        }
        public int PositionIndexInSquad { get; private set; }

        [SerializeField]
        private SoldierSize _size;
        public SoldierSize SizeKind
        {
            get { return _size; }
        }
        /// <summary>
        /// Unknown sizes fall back to 1, so only the three listed sizes are scaled.
        /// </summary>
        public static float GetSizeMultiplier(SoldierSize size)
        {
            switch (size)
            {
                case SoldierSize.SMALL:
                    return 0.6f;
                case SoldierSize.MEDIUM:
                    return 0.85f;
                case SoldierSize.BIG:
                    return 1.05f;
                default:
                    return 1f;
            }
        }

        private SortingRenderersOrder _sortingRendererComponent;

        /// <summary>
        /// Filled in Awake from child SpriteRenderers only, which is why the cast in SetAlphaRatio
        /// holds.
        /// </summary>
        private Renderer[] _cachedSpriteRenderers;
        private float _spritesAlpha = 1;

        private Vector3 _mainLocalPos;
        private Vector3 _localPosOffset;
        private Vector3 _lastPositionInMoveState;
        private float _spawnParticleTimer;
        public float SPAWN_PARTICLE_INTERVAL = 0.5f;

        /// <summary>
        /// Skips the loop when the clamped alpha is unchanged, so repeated calls with the same
        /// value cost nothing.
        /// </summary>
        public void SetAlphaRatio(float alphaRatio)
        {
            alphaRatio = Mathf.Clamp01(alphaRatio);

            if (_spritesAlpha == alphaRatio || _cachedSpriteRenderers == null)
            {
                return;
            }
            _spritesAlpha = alphaRatio;

            for (int i = 0; i < _cachedSpriteRenderers.Length; i++)
            {
                SpriteRenderer spriteRenderer = (SpriteRenderer)_cachedSpriteRenderers[i];
                Color color = spriteRenderer.color;

                color.a = alphaRatio;
                spriteRenderer.color = color;
            }
        }

        /// <summary>
        /// An index outside 0 to 6 is only logged and is still stored. The particle timer gets a
        /// random phase in [0, interval) so soldiers do not fire in sync.
        /// </summary>
        public void Initialize(int posInSquad)
        {
            if (posInSquad < 0 || posInSquad > 6)
            {
                Debug.Log("Wrong soldier index" + posInSquad);
            }
            PositionIndexInSquad = posInSquad;

            gameObject.name = Element + "soldier i=" + posInSquad;

            _spawnParticleTimer = SPAWN_PARTICLE_INTERVAL * Random.value;
        }

        public void SetMainLocalPosition(Vector3 newTargetPos)
        {
            _mainLocalPos = newTargetPos;
        }

        public bool isVisible { get; private set; }
        public void SetVisible(bool value)
        {
            isVisible = value;
            gameObject.SetActive(value);
        }

        public int moveDirection { get; private set; }
        /// <summary>
        /// Only 1 or -1 is accepted. moveDirection starts at 0, so the first valid call always sets
        /// the x scale, mirroring the sprite.
        /// </summary>
        public void UpdateMoveDirection(int direction)
        {
            if (direction != 1 && direction != -1)
            {
                return;
            }

            if (moveDirection != direction)
            {
                moveDirection = direction;
                cachedTransform.localScale = new Vector3(direction, 1, 1);
            }
        }

        public void UpdateSortingOrder()
        {
            if (_sortingRendererComponent != null)
            {
                _sortingRendererComponent.UpdateSpritesOrder();
            }
        }

        private void Awake()
        {
            _sortingRendererComponent = GetComponent<SortingRenderersOrder>();
            _cachedSpriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        }

        /// <summary>
        /// States other than MOVE, EXIT and ENTER leave the position untouched.
        /// </summary>
        public void UpdateLocalPosition(SquadState currState, float stateProgress)
        {
            float distanceTarget = Vector3.Distance(cachedTransform.localPosition, _mainLocalPos + _localPosOffset);

            if (currState == SquadState.MOVE)
            {
                if (distanceTarget < .01f)
                {
                    // A new random x offset is chosen only once the slot is nearly reached. For
                    // MEDIUM it falls within ±0.02 × 0.85 = ±0.017.
                    float maxOffsetX = 0.02f * GetSizeMultiplier(SizeKind);
                    float addX = -maxOffsetX + 2f * maxOffsetX * Random.value;
                    _localPosOffset = new Vector3(addX, 0f);
                }

                // The MOVE position is saved so that ENTER can start its blend from where the
                // soldier actually was.
                _lastPositionInMoveState = Vector3.MoveTowards(cachedTransform.localPosition, _mainLocalPos + _localPosOffset, 0.01f * GetSizeMultiplier(SizeKind) * Time.deltaTime);


                cachedTransform.localPosition = _lastPositionInMoveState;

            }
            else if (currState == SquadState.EXIT)
            {
                cachedTransform.localPosition = Vector3.Lerp(Vector3.zero, _mainLocalPos, stateProgress);
            }
            else if (currState == SquadState.ENTER)
            {
                // Converges toward 30% of the slot offset instead of the centre.
                cachedTransform.localPosition = Vector3.Lerp(_lastPositionInMoveState, 0.3f * _mainLocalPos, stateProgress);
            }
        }
    }
}
