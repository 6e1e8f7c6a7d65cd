/*
 * Keeps idle copies of poolable objects in one queue per GUID so they can be reused instead of
 * created again. InstantiateObject takes an idle copy, or creates one with a warning when the
 * queue is empty, then places it and optionally activates it. ReleaseObject deactivates an object
 * and enqueues it, capped by m_MaxPoolSize unless growth is allowed. Grow and Fill prebuild copies
 * by instantiating and immediately releasing them. One instance is reached through the static
 * Instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Managers/Pool Manager")]
public class PoolManager : MonoBehaviour
{
	public bool m_ShowWarnings = false;

	/// <summary>
	/// Caps idle objects per queue: Grow and Fill stop below it, and ReleaseObject goes past it
	/// only when m_AllowGrowPoolSize is true.
	/// </summary>
	public int	m_MaxPoolSize = 50;
	public bool m_AllowGrowPoolSize = true;

	public bool m_DontDestroyOnLoad = false;
	
	/// <summary>
	/// Holds only idle objects; objects handed out are not tracked, so objects sharing a GUID share
	/// one queue.
	/// </summary>
	Dictionary<string, Queue<IPoolable>> m_vPool 	= new Dictionary<string, Queue<IPoolable>>();
	
	static PoolManager instance = null;
	
	/////////////////////////

	public static bool isLoaded
	{
		get
		{
			return instance != null;
		}
	}
	
	// getter
	public static PoolManager Instance
	{
		get
		{
			if (instance == null) 
			{
				Debug.LogError("PoolManager Not Created");
				return null;
			}
			
			return instance;
		}
	}

	/////////////////////////

	void Awake()
	{
		if (instance != null)
		{
			Debug.LogError("Cannot have two instances of PoolManager. Destroying new instance");
			// Destroys only this component, not its game object; the first instance stays in use.
			Destroy(this);
			return;
		}
		
		instance = this;
	}

	public void Release()
	{
		if ( instance != null) 
		{
			instance = null;
			
			Destroy( this );
		}
	}

	void OnEnable()
	{
	}

	public void Grow( UnityEngine.Object _obj)
	{
		if( _obj == null ) 
		{
			Debug.LogError("PoolManager ERROR: Someone is trying to grow with a null object!");
		}
		
		PoolableObject mPoolable = ((_obj as GameObject).GetComponent<PoolableObject>());
		DebugTools.Assert( mPoolable != null, "PoolManager ERROR: Someone is trying to instantiate a non poolable object! "+(_obj as GameObject).name );
		if( mPoolable != null )
		{
			Grow( (IPoolable)mPoolable );
		}
	}

	public void Grow( IPoolable _obj )
	{
		if( _obj == null ) 
		{
			Debug.LogError("PoolManager ERROR: Someone is trying to grow with a null object!");
		}
		
		// Only idle objects count: with m_MaxPoolSize 50, a queue holding 49 is refused (49 + 1 >=
		// 50), so Grow fills a queue to at most 49.
		if ( m_vPool.ContainsKey(_obj.GUID) && m_vPool[_obj.GUID].Count + 1 >= m_MaxPoolSize )
		{
			DebugTools.LogError( "CRITICAL ERROR! Pool overflow!" + _obj.GUID );
			return;
		}
		
		if (!m_vPool.ContainsKey(_obj.GUID))
		{
			CreatePoolQueue(_obj.GUID);
		}
		
		// For PoolableObject, Release hands the new copy to ReleaseObject, which deactivates and
		// enqueues it; that is how the queue grows.
		IPoolable mPoolableInstance = _obj.Instantiate();
		if( mPoolableInstance != null )
		{
			mPoolableInstance.Release();
		}
	}
	
	public void Fill( UnityEngine.Object _obj, int _iCount)
	{
		if( _obj == null ) 
		{
			Debug.LogError("PoolManager ERROR: Someone is trying to fill with a null object!");
		}
		
		PoolableObject mPoolable = ((_obj as GameObject).GetComponent<PoolableObject>());
		DebugTools.Assert( mPoolable != null, "PoolManager ERROR: Someone is trying to instantiate a non poolable object! "+(_obj as GameObject).name );
		if( mPoolable != null )
		{
			// Fill tops the queue up to _iCount idle objects in total rather than adding _iCount:
			// with 10 idle and _iCount 30, Grow runs 20 times.
			int iAmountToInstantiate = 0;
			int iCurrent = 0;
			if ( m_vPool.ContainsKey(mPoolable.GUID) )
			{
				iCurrent = m_vPool[mPoolable.GUID].Count;
				iAmountToInstantiate = _iCount - iCurrent;
			}
			else
			{
				iAmountToInstantiate = _iCount;
			}
			
			if( iAmountToInstantiate > 0 )
			{
				// The whole request is refused when the target reaches the cap: with m_MaxPoolSize
				// 50, a target of 49 passes, but a target of 50 creates nothing.
				if( iCurrent + iAmountToInstantiate < m_MaxPoolSize )
				{
					for( int i=0; i<iAmountToInstantiate; i++ )
					{
						Grow(_obj);
					}
				}
				else
				{
					DebugTools.LogError( "CRITICAL ERROR! Pool overflow!" + mPoolable.GUID );
				}
			}
		}
	}
	
	public IPoolable InstantiateObject(UnityEngine.Object _obj, Vector3 _vPosition, Quaternion _qRotation, bool _bActivate)
	{
		return InstantiateObject(_obj, _vPosition, _qRotation, _bActivate, m_DontDestroyOnLoad);
	}
	
	public IPoolable InstantiateObject(UnityEngine.Object _obj, Vector3 _vPosition, Quaternion _qRotation, bool _bActivate, bool dontDestroyOnLoad)
	{
		if( _obj == null )
		{
			DebugTools.Assert(_obj != null, "PoolManager ERROR: Someone is trying to instantiate a null object!");
			return null;
		}
		
		// Only an object whose exact type is GameObject passes; any other Object type returns null
		// without a log.
		if(_obj.GetType() == typeof(GameObject) )
		{
			PoolableObject mPoolable = ((_obj as GameObject).GetComponent<PoolableObject>());
			DebugTools.Assert( mPoolable != null, "PoolManager ERROR: Someone is trying to instantiate a non poolable object! "+(_obj as GameObject).name );
			if( mPoolable != null )
			{
				return InstantiateObject((IPoolable)mPoolable, _vPosition, _qRotation, _bActivate, dontDestroyOnLoad );
			}
		}
		
		return null;
	}
	
	public IPoolable InstantiateObject(IPoolable _obj, Vector3 _vPosition, Quaternion _qRotation, bool _bActivate)
	{
		return InstantiateObject(_obj, _vPosition, _qRotation, _bActivate, m_DontDestroyOnLoad);
	}
	
	public IPoolable InstantiateObject(IPoolable _obj, Vector3 _vPosition, Quaternion _qRotation, bool _bActivate, bool dontDestroyOnLoad)
	{
		IPoolable mPoolableObject = null;
		
		if( _obj == null) 
		{
			Debug.LogError("PoolManager ERROR: Someone is trying to instantiate a null object!");
			return null;
		}

		// Instantiate
		if ( m_vPool.ContainsKey(_obj.GUID) ) 
		{
			if( m_vPool[_obj.GUID].Count > 0 )
			{
				// The queue hands back the least recently released object first.
				mPoolableObject = m_vPool[_obj.GUID].Dequeue();
			}
		}
		else
		{
			CreatePoolQueue(_obj.GUID);
		}
		
		// Not found in pool! Instantiate it now!
		if( mPoolableObject == null )
		{
			DebugTools.LogWarning( "Performance WARNING! PoolManager is instatiating a new object because pool was empty!" );
			if( _obj.GetGameObject() != null ) {
				DebugTools.LogWarning( "Object name is: " + _obj.GetGameObject().name );
			}
			mPoolableObject = _obj.Instantiate();
		}
		
		// Position and rotation are set before Activate, so a handler run on activation already
		// sees the new placement.
		if( mPoolableObject.GetGameObject() != null )
		{
			mPoolableObject.GetGameObject().transform.position = _vPosition;
			mPoolableObject.GetGameObject().transform.rotation = _qRotation;
			
			if( dontDestroyOnLoad )
			{
				DontDestroyOnLoad( mPoolableObject.GetGameObject() );
			}
		}
		
		if( _bActivate )
		{
			mPoolableObject.Activate();
		}
		
		return mPoolableObject;
	}
	
	public void ReleaseObject(IPoolable _obj )
	{
		if( _obj == null )
			return;
		
		_obj.Deactivate();
		
		// An unknown GUID gets its own queue here, so objects never created through the pool can
		// still be released into it.
		if (!m_vPool.ContainsKey(_obj.GUID)) 
		{
			CreatePoolQueue(_obj.GUID);
		}
		
		// At or above the cap a warning is optional; without growth the object is left deactivated
		// and not queued.
		if ( m_vPool[_obj.GUID].Count >= m_MaxPoolSize )
		{
			if (m_ShowWarnings)
			{
				Debug.LogWarning( "PoolManager WARNING!. One pool queue ("+ _obj.GUID +") has exceeded the size limit!" );
			}
			
			if(!m_AllowGrowPoolSize)
			{
				return;
			}
		}
		
		m_vPool[_obj.GUID].Enqueue(_obj);
	}
	
	public void Clear()
	{
		// Dequeuing while looping over Keys is allowed because the dictionary itself is not
		// changed until the Clear after the loop. Only idle objects are destroyed.
		foreach (string key in m_vPool.Keys) 
		{
			while (m_vPool[key].Count > 0) 
			{
				IPoolable mPoolableObject = m_vPool[key].Dequeue();
				if( mPoolableObject != null && mPoolableObject.GetGameObject() != null)
				{
					Destroy( mPoolableObject.GetGameObject() );
				}
			}
		}
		
		m_vPool.Clear();
	}
	
	void CreatePoolQueue(String _type)
	{
		if (!m_vPool.ContainsKey(_type)) 
		{
			m_vPool.Add(_type, new Queue<IPoolable>());
		}
	}
}
