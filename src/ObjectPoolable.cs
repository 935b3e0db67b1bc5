/*
 * Component on each pooled object that links back to its ObjectPool and caches its child particle
 * systems. It unregisters itself when destroyed, and when delayFreeGameObject is set it counts
 * delayFreeGameObjectTime down by frame time and returns itself to the pool once the time reaches
 * zero.
 */
using UnityEngine;
using System;

public class ObjectPoolable:MonoBehaviour{
	internal WeakReference objectPoolWeakRef;
	internal ParticleSystem[] particles;
	internal bool allocated = false;

	public ObjectPool objectPool {
		get { return (objectPoolWeakRef.Target as ObjectPool); }
	}

	internal bool delayFreeGameObject = false;
	internal float delayFreeGameObjectTime = 0.0f;

	void Awake(){
		particles = GetComponentsInChildren<ParticleSystem>();
	}

	void OnDestroy(){
		if(objectPool != null){
			objectPool.unregister(this);
		}
	}

	void Update(){
		if( delayFreeGameObject ){
			delayFreeGameObjectTime -= Time.deltaTime;
			if( delayFreeGameObjectTime <= 0.0f ){
				objectPool.free(this);
				return;
			}
		}
	}
}
