/*
 * Hands this object's Camera to the InputManager singleton once, at Start.
 */
using UnityEngine;

[AddComponentMenu("Scripts/UI/Register UICamera")]
public class RegisterUICamera : MonoBehaviour {

	private Camera cam;

	// Use this for initialization
	void Start () {
		cam = GetComponent<Camera>();
		InputManager.Instance.RegisterUICamera(cam);
	}
}
