/*
 * Defines the contract the pool relies on and a component that meets it. PoolableObject clones
 * itself for the pool, returns itself through PoolManager on Release, sends OnReset when
 * activated, and detaches and hides itself when deactivated.
 */
using UnityEngine;
using System;

public interface IPoolable
{
    string GUID { get; }
    
    GameObject GetGameObject();
    
    IPoolable Instantiate();
    void Release();
    void Activate();
    void Deactivate();
}

//	PoolableObject

[AddComponentMenu("Scripts/Base/Poolable Object")]
public class PoolableObject : MonoBehaviour, IPoolable
{
	public string m_GUID = string.Empty;
	
    // INTERFACE
    public string GUID
    {
        get
        {
            return m_GUID;
        }
    }
    
    public void SetGUID( string _GUID )
    {
		m_GUID = _GUID;
	}
	
    public GameObject GetGameObject()
    {
        return gameObject;
    }
    
    public IPoolable Instantiate()
    {
        // Instantiate copies serialized fields, so the clone keeps m_GUID and returns to the same
        // queue as its source.
        PoolableObject mInstance = (PoolableObject)Instantiate(this);
        return mInstance;
    }
    
    public virtual void Release()
    {
		// Without a PoolManager, Release does nothing and the object stays as it is.
		if(PoolManager.isLoaded)
        {
            PoolManager.Instance.ReleaseObject( this );
        }
    }

    public virtual void Activate()
    {
        gameObject.SetActiveRecursively(true);
        // Sent after activation so components can reset their state; DontRequireReceiver avoids an
        // error when no component handles it.
        SendMessage("OnReset", SendMessageOptions.DontRequireReceiver);
    }
    
    public virtual void Deactivate()
    {
        // Detaching first means the zero local position places the object at the world origin
        // before it is hidden.
        transform.parent = null;
		transform.localPosition = Vector3.zero;
        gameObject.SetActiveRecursively(false);
    }
}
