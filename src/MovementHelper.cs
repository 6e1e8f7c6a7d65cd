/*
 * Reports whether the Animation on this object is currently playing any clip grouped under a given
 * EMovingState, so other code can read movement from animation playback. Objects tagged "Player"
 * are matched against one set of clip names (idle, tired, stunned, fast and turn variants across
 * straight, top and bottom directions), all other objects against a shorter set (idle, attack,
 * search, shoot and turn clips). IsTurning combines the two turning states. The Animation is
 * looked up in Start, so queries made before Start runs return false.
 */
using UnityEngine;

public class MovementHelper : MonoBehaviour 
{
	/// <summary>
	/// Cached in Start; stays null if the object has no Animation, which makes every query return
	/// false.
	/// </summary>
	private Animation m_Animation;
	
	// Use this for initialization
	void Start () 
	{
		m_Animation = GetComponent<Animation>();
		// The assert only reports the missing component; the null check in
		// IsPlayingAnimationFromMovingState keeps later queries from failing.
		DebugTools.Assert(m_Animation != null,"MovementHelper needs Animation component!");
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	/// <summary>
	/// Uses the clip set chosen by this object's tag; e.g. a non-player playing "turnattack_right"
	/// counts as turning.
	/// </summary>
	public bool IsTurning()
	{
		return IsPlayingAnimationFromMovingState(EMovingState.TURNING_LEFT) || 
			   IsPlayingAnimationFromMovingState(EMovingState.TURNING_RIGHT);
	}
	
	public bool IsPlayingAnimationFromMovingState(EMovingState _eMovingState)
	{
		if(m_Animation == null)
		{
			return false;		
		}
		
		// The tag selects the clip-name set; the comparison is exact and case-sensitive, so only
		// the tag "Player" picks the player set.
		bool bPlayerTag = (gameObject.tag.CompareTo("Player") == 0);
		
		switch(_eMovingState)
		{
			// Each case returns the result of its OR chain, so no case falls into the next, and
			// the chain stops at the first playing clip.
			case EMovingState.MOVING_LEFT:
			{	
				if(bPlayerTag)
				{
					return(m_Animation.IsPlaying("idle_left") || 
					       m_Animation.IsPlaying("idle_topleft") || 
					       m_Animation.IsPlaying("idle_botleft") ||
					       m_Animation.IsPlaying("idle_lefttired") || 
					       m_Animation.IsPlaying("idle_toplefttired") || 
					       m_Animation.IsPlaying("idle_botlefttired") ||
					       m_Animation.IsPlaying("idle_leftstunned") || 
					       m_Animation.IsPlaying("idle_topleftstunned") || 
					       m_Animation.IsPlaying("idle_botleftstunned") ||
					       m_Animation.IsPlaying("idle_leftstunnedstained") ||
					       m_Animation.IsPlaying("fast_left") ||
					       m_Animation.IsPlaying("fast_topleft") ||
					       m_Animation.IsPlaying("fast_botleft"));
				}
				else
				{
					// Non-player left set includes shooting and searching clips, so a shooting
					// non-player facing left counts as MOVING_LEFT.
					return(m_Animation.IsPlaying("idle_left") || 
					       m_Animation.IsPlaying("idleattack_left") || 
					       m_Animation.IsPlaying("search_left") ||
					       m_Animation.IsPlaying("aftershoot_left") || 
					       m_Animation.IsPlaying("shoot_left") || 
					       m_Animation.IsPlaying("shoot_topleft") ||
					       m_Animation.IsPlaying("shootpups_left"));
				}
			}
			// Mirror of MOVING_LEFT with right-side clip names; both lists must be kept in step
			// when clips are added.
			case EMovingState.MOVING_RIGHT:
			{	
				if(bPlayerTag)
				{
					return(m_Animation.IsPlaying("idle_right") || 
					       m_Animation.IsPlaying("idle_topright") || 
					       m_Animation.IsPlaying("idle_botright") ||
					       m_Animation.IsPlaying("idle_righttired") || 
					       m_Animation.IsPlaying("idle_toprighttired") || 
					       m_Animation.IsPlaying("idle_botrighttired") ||
					       m_Animation.IsPlaying("idle_rightstunned") || 
					       m_Animation.IsPlaying("idle_toprightstunned") || 
					       m_Animation.IsPlaying("idle_botrightstunned")  ||
					       m_Animation.IsPlaying("idle_rightstunnedstained") ||
					       m_Animation.IsPlaying("fast_right") ||
					       m_Animation.IsPlaying("fast_topright") ||
					       m_Animation.IsPlaying("fast_botright"));
				}	
				else
				{
					return(m_Animation.IsPlaying("idle_right") || 
					       m_Animation.IsPlaying("idleattack_right") || 
					       m_Animation.IsPlaying("search_right") ||
					       m_Animation.IsPlaying("aftershoot_right") || 	
					       m_Animation.IsPlaying("shoot_right") || 
					       m_Animation.IsPlaying("shoot_topright") || 
					       m_Animation.IsPlaying("shootpups_right"));
				}
			}
			// Player turn clips come in plain, stopped, tired and stopped-tired forms for
			// straight, top and bottom directions, twelve names per side.
			case EMovingState.TURNING_LEFT:
			{
				if(bPlayerTag)
				{
					return(m_Animation.IsPlaying("turn_left") || 
					       m_Animation.IsPlaying("turn_leftstopped") || 
					       m_Animation.IsPlaying("turn_topleft") || 
					       m_Animation.IsPlaying("turn_topleftstopped") || 
					       m_Animation.IsPlaying("turn_botleft") || 
					       m_Animation.IsPlaying("turn_botleftstopped") ||
					       m_Animation.IsPlaying("turn_lefttired") || 
					       m_Animation.IsPlaying("turn_leftstoppedtired") || 
					       m_Animation.IsPlaying("turn_toplefttired") || 
					       m_Animation.IsPlaying("turn_topleftstoppedtired") || 
					       m_Animation.IsPlaying("turn_botlefttired") || 
					       m_Animation.IsPlaying("turn_botleftstoppedtired"));	
				}
				else
				{
					// Non-players have two turn clips per side.
					return(m_Animation.IsPlaying("turn_left") || 
					       m_Animation.IsPlaying("turnattack_left"));	
				}
			}	
			case EMovingState.TURNING_RIGHT:
			{
				if(bPlayerTag)
				{
					return(m_Animation.IsPlaying("turn_right") || 
					       m_Animation.IsPlaying("turn_rightstopped") || 
					       m_Animation.IsPlaying("turn_topright") || 
					       m_Animation.IsPlaying("turn_toprightstopped") || 
					       m_Animation.IsPlaying("turn_botright") || 
					       m_Animation.IsPlaying("turn_botrightstopped") ||
					       m_Animation.IsPlaying("turn_righttired") || 
					       m_Animation.IsPlaying("turn_rightstoppedtired") || 
					       m_Animation.IsPlaying("turn_toprighttired") || 
					       m_Animation.IsPlaying("turn_toprightstoppedtired") || 
					       m_Animation.IsPlaying("turn_botrighttired") || 
					       m_Animation.IsPlaying("turn_botrightstoppedtired"));	
				}
				else
				{
					return(m_Animation.IsPlaying("turn_right") || 
					       m_Animation.IsPlaying("turnattack_right"));	
				}
			}
		}		
		
		// Reached for any EMovingState value without a case above, which is reported as not
		// playing.
		return false;
	}
}
