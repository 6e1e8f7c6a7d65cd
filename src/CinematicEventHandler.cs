/*
 * Reacts to calls made while a cinematic plays, working by child name or by character index. On
 * Start it hides every direct child and records it by name, and caches the Animation of each
 * m_Characters entry in the same order. LaunchParticle shows a recorded child again, and the two
 * PlayCharacterAnim methods read an "index|clip" string to animate one character. The remaining
 * calls go to the CinematicManager singleton or to the log.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Animation))]
public class CinematicEventHandler : MonoBehaviour {

	public GameObject[] m_Characters;
	
	/// <summary>
	/// Keyed by GameObject name; when two children share a name the later one overwrites the
	/// earlier, so only it can be launched.
	/// </summary>
	private Dictionary < string, GameObject > m_Children = new Dictionary< string, GameObject >();		
	
	/// <summary>
	/// Index i here is the Animation of m_Characters[i], which is the id the PlayCharacterAnim
	/// strings refer to.
	/// </summary>
	private List < Animation > m_vCharactersAnimation = new List< Animation > ();
	
	
	// Use this for initialization
	void Start () {
	    // Listing children...
		for( int i=0; i<transform.GetChildCount(); ++i ) {
			Transform children = transform.GetChild(i);
			if( children != null ) {
				GameObject goChildren = children.gameObject;
				if( goChildren != null ) {
					// Children start hidden so that they appear only when LaunchParticle names
					// them.
					goChildren.SetActiveRecursively(false);
					m_Children[goChildren.name] = goChildren;
				}
			}
		}
		
		// Characters animations
		foreach (GameObject character in m_Characters) {
			m_vCharactersAnimation.Add(character.GetComponent< Animation >());
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	private void ActivateChild( GameObject _child ) {
		if( _child == null ) {
			return;
		}
		
		_child.SetActiveRecursively(true);
	}
	
	//particle launcher
	public void LaunchParticle(string _childName) {
		if( m_Children.ContainsKey( _childName ) ) {
			GameObject goChildren = m_Children[ _childName ];
			ActivateChild(goChildren);
		}
	}
	
	public void PlayCharacterAnimBlending(string _params) {
		// For example "1|Run" splits into characterId 1 and clip "Run"; a string with no bar or
		// with extra bars is ignored, and a non-numeric id makes int.Parse throw.
		string[] param = _params.Split(new char[] { '|' });
		if (param.Length == 2) {
			int characterId = int.Parse(param[0]);
			string clip = param[1];
			// CrossFade blends from the clip that is playing, while PlayCharacterAnimReplace uses
			// Play to switch at once.
			m_vCharactersAnimation[characterId].CrossFade(clip);
		}
	}
	
	public void PlayCharacterAnimReplace(string _params) {
		string[] param = _params.Split(new char[] { '|' });
		if (param.Length == 2) {
			int characterId = int.Parse(param[0]);
			string clip = param[1];
			m_vCharactersAnimation[characterId].Play(clip);
		}
	}
	
	public void PlayNextSequence() {
		CinematicManager.Instance.PlayNextSequence();
	}
	
	public void PlaySequence(int _sequenceNumber) {
	}
	
	public void ShowText(string _textKey) {
		// Only pauses the current sequence; the manager resumes it on the next touch.
		CinematicManager.Instance.Pause();
	}
	
	public void Log(string _text) {
		DebugTools.LogInfo(_text);
	}
}
