using UnityEngine;

// This class controls the background camera behaviour

public class BackgroundCamera : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
