/*
 * Pools T components under this object's transform. Put deactivates an object and reparents it
 * here. GetFromPool reactivates a queued object, or instantiates the prefab when none is queued.
 * The queue is created lazily in every entry point as well as in Awake, so calls made before Awake
 * still work.
 */
using System.Collections.Generic;
using UnityEngine;

public class AutoInstantiatePool<T> : CachedTransform where T : CachedTransform {

	[SerializeField]
	private T _pooledObjectPrefab;

	private Queue<T> _queue;

	public virtual void Put (T obj) {
		if (obj == null) {
			return;
		}
		
		if (_queue == null) {
			_queue = new Queue<T> ();
		}
		
		_queue.Enqueue (obj);
		obj.gameObject.SetActive (false);
		obj.cachedTransform.SetParent (cachedTransform);
	}

	public virtual T GetFromPool () {
		if (_queue == null) {
			_queue = new Queue<T> ();
		}
		
		T obj = null;
		if (_queue.Count > 0) {
			obj = _queue.Dequeue ();
			obj.gameObject.SetActive (true);
			return obj;
		}

		// With an empty queue and no prefab, the result is null.
		if (_pooledObjectPrefab != null) {
			// A fresh instance is not queued; it only joins the queue once it is handed back
			// through Put.
			T instance = GameObject.Instantiate<T> (_pooledObjectPrefab);
			obj = instance.GetComponent<T>();
			obj.cachedTransform.SetParent (cachedTransform);
		} else {
			obj = null;
		}
		return obj;
	}

	protected virtual void Awake () {
		if (_queue == null) {
			_queue = new Queue<T> ();
		}
	}
}
