/*
 * A pooled projectile that flies toward a squad and reports its arrival through State. Initialize
 * sets the state to MOVE and records the target's UniqueID. Update then moves the bullet toward
 * the target each frame and switches to HIT_TARGET on arrival. ReturnPoolWithDelay stops emission
 * and, after a short wait, hands the bullet back to BattlePoolsSingleton.
 */
using System.Collections;
using UnityEngine;
using Battle.Squad;

public class BaseBullet : CachedTransform
{
	public enum BulletState
	{
		INACTIVE = 0,
		MOVE = 1,
		HIT_TARGET = 2,
		WAIT_RETURN_POOL = 3
	}

	public static float BULLET_SPEED = 2.0f;

	public ElementType Element;
	[HideInInspector] public float Damage;

	public int UniqueID {get; private set;}
	public BulletState State {get; private set;}
	public int TargetSquadID {get; private set;}

	private ParticleSystem.EmissionModule _emissionMainParticleModule;
	private float _bulletSpeed;
	private AbstractSquad _targetSquad;
	private Vector3 _lastTargetPosition;
	private ParticleSystem _mainParticleSystem;

	public void Initialize(int id, Vector3 position, AbstractSquad target, float damage, float speed)
	{
		State = BulletState.MOVE;
		UniqueID = id;
		_bulletSpeed = speed;

		cachedTransform.position = position;

		_targetSquad = target;
		TargetSquadID = _targetSquad.UniqueID;

		_lastTargetPosition = target.cachedTransform.position;

		Damage = damage;

		_emissionMainParticleModule.enabled = true;
	}

	void Awake()
	{
		_mainParticleSystem = GetComponentInChildren<ParticleSystem>();
		if(_mainParticleSystem != null)
			_emissionMainParticleModule = _mainParticleSystem.emission;
	}

	// Update is called once per frame
	void Update () 
	{
		if(State != BulletState.MOVE)
			return;

		if(_targetSquad != null)
		{
			// If the squad's UniqueID no longer matches the ID recorded in Initialize, the last
			// known position is kept, and the bullet finishes its flight there.
			if(_targetSquad.UniqueID.Equals(TargetSquadID))
			{
				_lastTargetPosition = _targetSquad.GetVisualHitPosition();
			}
		}

		// A squared distance below 0.001 means the bullet is within about 0.03 units. MoveTowards
		// never overshoots, so the bullet ends exactly on the point.
		if((_lastTargetPosition - cachedTransform.position).sqrMagnitude < 0.001f)
		{
			State = BulletState.HIT_TARGET;
			return;
		}
		
		// Each step is speed times frame time; for example, a speed of 2 at 0.02 seconds per frame
		// moves the bullet 0.04 units.
		cachedTransform.position = Vector3.MoveTowards(cachedTransform.position, _lastTargetPosition, Time.deltaTime*_bulletSpeed);
	}

	public void ReturnPoolWithDelay()
	{
		State = BulletState.WAIT_RETURN_POOL;
		_emissionMainParticleModule.enabled = false;
		StartCoroutine(ReturnToPoolDelay());
	}

	private IEnumerator ReturnToPoolDelay()
	{
		// During this wait the state is WAIT_RETURN_POOL, so Update leaves the bullet in place.
		yield return new WaitForSeconds(.25f);
		State = BulletState.INACTIVE;
		BattlePoolsSingleton.Instance.PutBullet(this);
	}
}
