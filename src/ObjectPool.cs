/*
 * Keeps reusable game objects parked, inactive, under the scene's pool container. register adds an
 * object as free, allocate hands out the first unallocated one (activated, unparented, with
 * play-on-awake particles restarted), and free takes it back; _freeCount tracks how many are not
 * allocated. Both register and free broadcast onObjectPooled through the object so that its
 * components can reset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ObjectPool {

	List<ObjectPoolable> objects = new List<ObjectPoolable>();
	/// <summary>
	/// allocate returns null when this is zero or less.
	/// </summary>
	int _freeCount;

	public int freeCount {
		get { return _freeCount; }
	}

	~ObjectPool(){
		destroyAll();
	}

	public void destroyAll(){
		while(0<objects.Count){
			ObjectPoolable poolable = objects[0];
			objects.RemoveAt(0);
			// The null checks skip objects that Unity has already destroyed.
			if(poolable != null && poolable.gameObject!=null){
				GameObject.Destroy( poolable.gameObject );
			}
		}
	}

	/// <summary>
	/// Because BroadcastMessage already reaches children and each recursion level broadcasts again,
	/// a descendant receives the message once for each level from the root down to itself.
	/// </summary>
	static void _callEvent(GameObject go, string methodName){
		go.BroadcastMessage( methodName, SendMessageOptions.DontRequireReceiver );
		// Call callback methods of childs
		Transform t = go.transform;
		for(int c=0; c<t.childCount; ++c){
			_callEvent( t.GetChild(c).gameObject, methodName );
		}
	}

	public void register(ObjectPoolable poolable){
		// A weak reference means the poolable does not keep the pool reachable.
		poolable.objectPoolWeakRef = new WeakReference(this);

		GameObject go = poolable.gameObject;
		_callEvent( go, "onObjectPooled" );

		// Particle system
		if(poolable.particles != null){
			for(int i=0; i<poolable.particles.Length; ++i){
				// Play-on-awake systems are silenced while parked; allocate plays them again.
				if(poolable.particles[i].playOnAwake){
					poolable.particles[i].Stop();
					poolable.particles[i].Clear();
				}
			}
		}
		go.transform.parent = SceneSystem.getObjectPoolContainer().transform;
		go.SetActive(false);
		objects.Add(poolable);
		_freeCount ++;
	}

	public void unregister(ObjectPoolable poolable){
		// Only free objects are counted, so only they decrement _freeCount.
		if(! poolable.allocated){
			-- _freeCount;
		}
		objects.Remove(poolable);
	}

	public ObjectPoolable allocate(){
		if(_freeCount<=0 ){
			return null;
		}

		ObjectPoolable poolable = null;
		// A positive _freeCount is expected to guarantee that this search finds an entry.
		for(int i=0; i<objects.Count; ++i){
			if(! objects[i].allocated){
				poolable = objects[i];
				break;
			}
		}
		poolable.allocated = true;
		GameObject go = poolable.gameObject;

		go.SetActive(true);
		go.transform.parent = null;

		if(poolable.particles != null){
			for(int i=0; i<poolable.particles.Length; ++i){
				if(poolable.particles[i].playOnAwake){
					poolable.particles[i].Play();
				}
			}
		}
		--_freeCount;

		return poolable;
	}

	public ObjectPoolable allocate(Vector3 position, Quaternion rotation){
		if(_freeCount<=0 ){
			return null;
		}

		ObjectPoolable poolable = null;
		for(int i=0; i<objects.Count; ++i){
			if(! objects[i].allocated){
				poolable = objects[i];
				break;
			}
		}
		poolable.allocated = true;
		GameObject go = poolable.gameObject;

		go.SetActive(true);
		go.transform.parent = null;
		go.transform.position = position;
		go.transform.rotation = rotation;

		if(poolable.particles != null){
			for(int i=0; i<poolable.particles.Length; ++i){
				if(poolable.particles[i].playOnAwake){
					poolable.particles[i].Play();
				}
			}
		}
		--_freeCount;

		return poolable;
	}

	public void free(ObjectPoolable poolable){
		// A second free of the same object is ignored, which keeps the count consistent.
		if(! poolable.allocated){
			return;
		}
		poolable.allocated = false;
		poolable.delayFreeGameObject = false;
		poolable.delayFreeGameObjectTime = 0.0f;
		GameObject go = poolable.gameObject;
		_callEvent( go, "onObjectPooled" );

		if(poolable.particles != null){
			for(int i=0; i<poolable.particles.Length; ++i){
				poolable.particles[i].Stop();
				poolable.particles[i].Clear();
			}
		}

		GameObject goc = SceneSystem.getObjectPoolContainer();
		// If the container is missing, this returns with the object marked unallocated but still
		// active and not added back to _freeCount.
		if( goc == null ){
			Debug.Log("ObjectPoolContainer not found");
			return;
		}

		go.transform.parent = goc.transform;
		go.SetActive(false);
		_freeCount ++;
	}

}
