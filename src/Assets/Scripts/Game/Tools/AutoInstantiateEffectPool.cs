/*
 * Specializes the generic pool for effects: taking one ties it to this pool, starts its main
 * particle system and clears inPool, while Put sets inPool.
 */
using UnityEngine;

public class AutoInstantiateEffectPool : AutoInstantiatePool<PooledEffect> {

	public override PooledEffect GetFromPool () {
		PooledEffect obj = base.GetFromPool ();
		// The base pool returns null when its queue is empty and no prefab is set.
		if (obj != null) {
			obj.SetPool(this);
			obj.mainParticleSystem.Play ();
			obj.inPool = false;
		}

		return obj;
	}

	public override void Put (PooledEffect obj) {
		base.Put (obj);
		if (obj != null) {
			obj.inPool = true;
		}
	}
}
