/*
 * A component whose Start is empty, so attaching it changes nothing about its object.
 */
using UnityEngine;

public class DisableOnWorseDevices : MonoBehaviour {

	
	void Start () 
    {
	}
    
}
