/*
 * Central access point for the battle's object pools: callers fetch and return bullets, soldiers
 * and squads through the static Instance instead of instantiating them. A bullet request uses the
 * element's integer value as an index into the bullet pool array. Soldier requests go to
 * SoldierPoolsController, which picks an array by element and then a pool by size. Squads come
 * from a single pool. Instance is set in Awake and, because of ExecuteInEditMode, is set again
 * from Update whenever it is found null.
 */
using UnityEngine;
using Battle.Squad;

[ExecuteInEditMode]
public class BattlePoolsSingleton : SceneSingleton<BattlePoolsSingleton> 
{
	public PopMessagePool popMessagePool;

	//SoldierPools
	[Header("SoldierPools")]
	[SerializeField()] 
	private SoldierPoolsController _soldierPools;
	[SerializeField()]  
	private SoldierSquadPool _soldierSquadPool;

	//BulletPools
	[Header("BulletPools")]
	[SerializeField()] 
	private BulletPool[] _bulletPools;

	//EffectPools
	[Header("EffectPools")]
	public AutoInstantiateEffectPool bulletHitEffectPool;
	public AutoInstantiateEffectPool dieSmallSoldierEffectPool;
	public AutoInstantiateEffectPool dieBigSoldierEffectPool;
	public AutoInstantiateEffectPool enterTowerEffectPool;
	public AutoInstantiateEffectPool collectRuneEffectPool;
	public AutoInstantiateEffectPool defenciveGroundHitEffectPool;

	/// <summary>
	/// Returns null when the element's value falls outside the array. If the slot exists but has no
	/// pool assigned, the first pool is used instead; for example, element value 2 with an empty
	/// slot 2 yields a bullet from pool 0.
	/// </summary>
	public BaseBullet GetBullet(ElementType element)
	{
		int index = (int)element;
		if (index < 0 || index >= _bulletPools.Length)
			return null;

		BulletPool pool = _bulletPools[index];
		if (pool != null)
		{
			return pool.GetFromPool();
		}
	    else
	    {
	    	return _bulletPools[0].GetFromPool();	        
	    }
	}

	/// <summary>
	/// A bullet whose element has no array slot is destroyed rather than pooled. If the slot exists
	/// but holds no pool, the bullet is neither pooled nor destroyed.
	/// </summary>
	public void PutBullet(BaseBullet bullet)
	{
		int index = (int)bullet.Element;
		if (index >= _bulletPools.Length)
		{
			Destroy(bullet.gameObject);
			return;
		}

		BulletPool pool = _bulletPools[index];
		if (pool != null) 
		{
			pool.Put(bullet);
		}
	}

	public Soldier GetSoldier(ElementType element, SoldierSize size)
	{
		return _soldierPools.GetSoldier(element, size);
	}

	public void PutSoldier(Soldier soldier)
	{
		_soldierPools.PutSoldier(soldier);
	}

	public SoldierSquad GetSquad()
	{
		return _soldierSquadPool.GetFromPool();
	}

	public void PutSquad(SoldierSquad soldierSquad)
	{
		_soldierSquadPool.Put(soldierSquad);
	}



	void Awake()
	{
        Instance = this;
	}

	void Update()
	{
	    if (Instance == null)
        {   
            Awake();
        }
	}
}

public class BulletPool : AutoInstantiatePool<BaseBullet> {}

namespace Battle.Squad
{
	public class SoldierPool : AutoInstantiatePool<Soldier>
	{}
}

public class SoldierPoolsController : MonoBehaviour 
{
	[SerializeField()]  
	private SoldierPool[] _fireSoldierPools;
	[SerializeField()]  
	private SoldierPool[] _asidSoldierPools;
	[SerializeField()]
	private SoldierPool[] _darkSoldierPools;

	/// <summary>
	/// The integer value of SoldierSize selects the pool within the element's array, so each array
	/// must be ordered by size. An unmapped element returns null.
	/// </summary>
	public Soldier GetSoldier(ElementType element, SoldierSize size)
	{
		SoldierPool[] pools = GetSoldiersPools(element);
		if (pools == null)
			return null;

		return pools[(int)size].GetFromPool();
	}

	public void PutSoldier(Soldier soldier)
	{
		if (soldier != null) 
		{
			SoldierPool pool = GetSoldiersPools(soldier.Element)[(int)soldier.SizeKind];
			pool.Put(soldier);
		}
	}

	/// <summary>
	/// Soldier pools exist only for FIRE, TOXIC and DARK; any other element logs a message and
	/// returns null.
	/// </summary>
	private SoldierPool[] GetSoldiersPools(ElementType element)
	{
		switch (element) 
		{
		case ElementType.FIRE:
			return _fireSoldierPools;
		case ElementType.TOXIC:
			return _asidSoldierPools;
		case ElementType.DARK:
			return _darkSoldierPools;
		default:
			Debug.Log("Error: try get empty type soldier!");
			return null;
		}
	}
}

namespace Battle.Squad
{
	public class SoldierSquadPool : AutoInstantiatePool<SoldierSquad>
	{}
}
