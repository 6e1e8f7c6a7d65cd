using UnityEngine;

public enum EItemType
{
    PROJECTILE_STONE,               // Stone item (throwable)
    PROJECTILE_SEED,                // Seed item (throwable)
    PROJECTILE_THORN,               // Thorn item (throwable)
    PROJECTILE_STONEBOSS,           // Stone item for Boss
    LEVEL_STAR,                     // For the level star item
    LIGHT_BALL,                     // For the light ball item (one coin)
    HEART,                          // For the heart item
    NUM_ITEMS
}

[AddComponentMenu("Scripts/Gameplay Components/Item")]
public class Item : MonoBehaviour
{
    public EItemType m_ItemType = EItemType.PROJECTILE_STONE;
    public float m_GetRadius = 4.0f;
    public bool m_Animate = true;
    public bool m_Bounce = true;
    public bool m_CanKill = false;
    /// <summary>
    /// At zero or below the respawn timer never counts down, so the item does not come back on its
    /// own.
    /// </summary>
    public float m_RespawnTime = -1.0f;     
    public bool m_CanStun = true;

    public AudioClip m_AudioItem;           // Sound played upon getting the item
    public Vector3 m_CarryOffset = Vector3.zero;        // The offset the player will use to hold the item
    public float m_AudioVolume = 1.0f;

    private float m_fRespawnTimer = -1.0f;  // Timer used to respawn
    /// <summary>
    /// While false the item cannot be picked up, animated or bounced.
    /// </summary>
    private bool m_bReady = true;          // If the item is ok to use

    GameObject m_Player = null;
    PlayerControl m_PlayerScript = null;
    float m_fSwing = 0.0f;
    Vector3 m_vStartPos = Vector3.zero;
    Quaternion m_StartRotation = Quaternion.identity;
    ThrowableItem m_ThrowableScript = null;
    PoolableObject m_PoolableObject = null;
    MeshRenderer m_MeshRenderer = null;
    ParticleSystem m_RespawnParticle = null;

    public EItemType ItemType
    {
        get { return m_ItemType; }
    }

    private void Start()
    {
        // Init local variables with information from global
        m_Player = World.Instance.GetPlayer();
        DebugTools.Assert(m_Player != null, "Item needs Player");

        m_PlayerScript = m_Player.GetComponent<PlayerControl>();
        DebugTools.Assert(m_PlayerScript != null, "Item needs PlayerControl script");

        m_vStartPos = this.transform.position;
        m_StartRotation = this.transform.localRotation;
        m_ThrowableScript = this.GetComponent<ThrowableItem>();
        m_PoolableObject = this.GetComponent<PoolableObject>();

        m_MeshRenderer = this.GetComponentInChildren<MeshRenderer>();

        // Preload particles
        if (m_ItemType == EItemType.HEART)
        {
            PoolManager.Instance.Fill(Resources.Load("GetHeartParticle"), 2);
        }
        else if (m_ItemType == EItemType.LEVEL_STAR)
        {
            PoolManager.Instance.Fill(Resources.Load("GetStarParticle"), 2);
        }
        else if (m_ItemType == EItemType.LIGHT_BALL)
        {
            PoolManager.Instance.Fill(Resources.Load("LightBallTakedParticle"), 10);
        }

        // Respawn particle, stopped until the item respawns
        GameObject _RespawnParticleGO = (GameObject)GameObject.Instantiate(Resources.Load("RespawnParticle"), this.transform.position + new Vector3(0.0f, 5.0f, 0.0f), Quaternion.identity);
        if (_RespawnParticleGO != null)
        {
            m_RespawnParticle = _RespawnParticleGO.GetComponent<ParticleSystem>();
            m_RespawnParticle.Stop();
        }
    }

    private void Update()
    {
        if (GlobalManager.Instance.IsLoading())
            return;

        // Item can only update and be on use of a throwable if player is playing
        if (m_Player == null || m_PlayerScript == null)
            return;

        // Update respawn when item is deactivated and has a certain respawn time
        if (m_fRespawnTimer > 0.0f)
        {
            m_fRespawnTimer -= Time.deltaTime;
            if (m_fRespawnTimer <= 0.0f)
            {
                m_fRespawnTimer = 0.0f;

                Respawn();
            }
        }
        else if (m_bReady)
        {
            if (m_Animate)
            {
                this.transform.RotateAround(Vector3.forward, 2.0f * Time.deltaTime);
            }

            if (m_Bounce)
            {
                // The bounce uses the sine of elapsed seconds on the z axis, so it swings one unit
                // around the start position.
                this.transform.position = m_vStartPos + new Vector3(0.0f, 0.0f, Mathf.Sin(m_fSwing));
                m_fSwing += Time.deltaTime;
                m_fSwing %= 2.0f * Mathf.PI;
            }

            // Check distance
            float _fDist = Vector3.Distance(m_vStartPos, m_Player.transform.position);
            if (_fDist <= m_GetRadius)
            {
                GetItem();
            }
        }
    }

    private void GetItem()
    {
        // When item is not ready, cannot get it. If its a throwable and is already being used or is being carried by the player, return right away
        if (!m_bReady)
            return;

        bool _bCarry = false;

        switch (m_ItemType)
        {
            case EItemType.PROJECTILE_STONE:
            case EItemType.PROJECTILE_SEED:
            case EItemType.PROJECTILE_THORN:
            case EItemType.PROJECTILE_STONEBOSS:
            {
                if (m_ThrowableScript != null)
                {
                    // A thrown item, or the one already carried, is left as it is so it stays in
                    // play.
                    if (!m_ThrowableScript.IsThrown() && m_PlayerScript.CarryItem != this)
                    {
                        // Tell player to carry the item with an offset
                        m_PlayerScript.SetCarryItem(this, m_CarryOffset);
                        _bCarry = true;
                    }
                    else
                    {
                        // Don't destroy - Keep just returning without destroying to keep getting coming in sight. 
                        // If instead it called DestroyItem, the shooted item would disappear
                        return;
                    }
                }
                break;
            }

            case EItemType.LEVEL_STAR:
            {
                PoolManager.Instance.InstantiateObject(Resources.Load("GetStarParticle"), this.transform.position, Quaternion.identity, true);
                World.Instance.OnGetLevelStar();
                break;
            }

            case EItemType.HEART:
            {
                PoolManager.Instance.InstantiateObject(Resources.Load("GetHeartParticle"), this.transform.position, Quaternion.identity, true);
                // Lives are capped at 3; a heart picked up at full lives is still used up.
                if (m_PlayerScript.Lives < 3)
                {
                    m_PlayerScript.Lives++;
                }
                break;
            }

            case EItemType.LIGHT_BALL:
            {
                PoolManager.Instance.InstantiateObject(Resources.Load("LightBallTakedParticle"), this.transform.position, Quaternion.identity, true);
                m_PlayerScript.Coins++;
                break;
            }
        }

        if (m_AudioItem != null)
        {
            PlaySound();
        }

        // Carried throwables stay active; everything else is hidden or released and waits for
        // respawn.
        if (!_bCarry)
        {
            DestroyItem();
        }
    }

    private void PlaySound()
    {
        
        PoolableSound _AudioItemSpeaker = (PoolableSound)PoolManager.Instance.InstantiateObject(Resources.Load("Speaker"), this.transform.position, Quaternion.identity, true);
        if (m_AudioItem != null && _AudioItemSpeaker != null)
        {
            _AudioItemSpeaker.SetAudio(m_AudioItem);
            _AudioItemSpeaker.SetVolume(m_AudioVolume);
            _AudioItemSpeaker.SetPriority(0);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(m_vStartPos, m_GetRadius);
    }

    public bool IsThrowable()
    {
        return (m_ThrowableScript != null);
    }

    public ThrowableItem GetThrowable()
    {
        return m_ThrowableScript;
    }

    public bool CanKill()
    {
        return m_CanKill;
    }

    /// <summary>
    /// Return if the item can has the ability to make the player lost some power
    /// </summary>
    public bool CanStun()
    {
        return m_CanStun;
    }

    public void DestroyItem()
    {
        // ResetItem runs only on the first destroy, so a second call does not restart the respawn
        // timer.
        if (m_bReady)
        {
            // Reset item status
            ResetItem();
        }

        // Must set "Ready" false after ResetItem(), otherwise it wont work
        m_bReady = false;

        if (m_PoolableObject != null)
        {
            // A pooled item goes back to the pool; otherwise the whole hierarchy is deactivated
            // until Respawn.
            m_PoolableObject.Release();
        }
        else
        {
            // Destroy item - Temp disabling and enabling it later on the level (respawn)
            this.gameObject.SetActiveRecursively(false);
        }
    }

    public void ResetItem()
    {
        // Item mode is now not ready (prepare to respawn)
        m_bReady = false;

        // Reset also the respawn timer
        m_fRespawnTimer = m_RespawnTime;

        if (m_MeshRenderer != null)
        {
            m_MeshRenderer.enabled = false;
        }

        // Children are deactivated while the root stays active, so Update keeps running the
        // respawn timer.
        for (int i = 0; i < this.transform.GetChildCount(); ++i)
        {
            this.transform.GetChild(i).gameObject.SetActiveRecursively(false);
        }
    }

    public void Respawn()
    {
        // Item mode is now ready
        m_bReady = true;

        // A deactivated object runs no Update, so Respawn has to be called from outside in that
        // case.
        if (!this.gameObject.active)
        {
            this.gameObject.SetActiveRecursively(true);
        }

        for (int i = 0; i < this.transform.GetChildCount(); ++i)
        {
            this.transform.GetChild(i).gameObject.SetActiveRecursively(true);
        }
        if (m_MeshRenderer != null)
        {
            m_MeshRenderer.enabled = true;
        }

        // Position and rotation go back to the start values, or to the value last set by
        // ChangeStartPos.
        this.transform.position = m_vStartPos;
        this.transform.localRotation = m_StartRotation;
        
        // Start particle
        if (m_RespawnParticle != null)
        {
            m_RespawnParticle.transform.position = this.transform.position;
            m_RespawnParticle.Play();
        }
    }

    public void ChangeStartPos(Vector3 _vNewPos)
    {
        m_vStartPos = _vNewPos;
    }

    public bool IsReady()
    {
        return m_bReady;
    }
}
