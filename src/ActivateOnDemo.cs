using UnityEngine;

public class ActivateOnDemo : MonoBehaviour
{
    // Use this for initialization
	void Start ()
    {
        // Deactivate all objects.
        gameObject.SetActiveRecursively(false);
	}
}
