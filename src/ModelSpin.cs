using UnityEngine;

/// <summary>
/// Spins a model with single finger drags and lets it keep turning with damping after release.
/// </summary>
public class ModelSpin : MonoBehaviour
{
    //! rotation speed smoothing
    public float rotationRate = 0.2f;

    // Rotation adjusted by touch input.
    private Quaternion  originalRotation;
    // Position of last touch.
    private Vector2     lastTouchPos;
    // Touch simulates being static.
    private int         staticTouchCount    = 0;
    // Speed values for smooth continuing rotation.
    private float       rotationSpeedX;
    private float       rotationSpeedY;
    // Value to slowdown the rotation.
    private float       rotationDampening   = 0.95f;
    // Is touch rotation active.
    private bool        touchSpinActive     = false;

	// Use this for initialization
	void Start ()
    {
        // Backcup orignal model rotation.
        originalRotation = transform.rotation;
    }
    
    // Update is called once per frame
    void Update()
    {
        // Only exactly one touch drives the spin; with none, the last speeds keep decaying.
        if(Input.touchCount == 1)
        {
            Touch touch = Input.touches[0];
            
            touchSpinActive = true;
            
            // Check touch events.
            if(touch.phase == TouchPhase.Moved)
            {
                staticTouchCount = 0;

                // A horizontal drag gives rotation about the world y axis and a vertical drag
                // about x; for example 10 pixels times 0.2 is 2 degrees per frame.
                rotationSpeedX = (touch.position.x - lastTouchPos.x) * rotationRate;
                rotationSpeedY = (touch.position.y - lastTouchPos.y) * rotationRate;

                lastTouchPos.x = touch.position.x;
                lastTouchPos.y = touch.position.y;
            }
            else if(touch.phase == TouchPhase.Began)
            {
                lastTouchPos.x = touch.position.x;
                lastTouchPos.y = touch.position.y;
            }
            else if(touch.phase == TouchPhase.Stationary)
            {
                ++staticTouchCount;
                
                // A finger held still for more than one frame stops the spin.
                if(staticTouchCount > 1)
                {
                    touchSpinActive = false;
                }
            }
            else if(touch.phase == TouchPhase.Ended)
            {
                if(staticTouchCount > 0)
                {
                    staticTouchCount = 0;

                    touchSpinActive = false;
                }
            }
        }
        
        // Continue rotation depending on last touch movement.
        if (touchSpinActive == true)
        {
            transform.Rotate(rotationSpeedY, rotationSpeedX, 0, Space.World);
            // Speed falls to 95 percent each frame; 2 degrees drops below the stop limit after
            // about 40 frames.
            rotationSpeedX *= rotationDampening;
            rotationSpeedY *= rotationDampening;
           
            // If speed is too low, stop rotation.
            if (rotationSpeedX * rotationSpeedX < 0.05 && rotationSpeedY * rotationSpeedY < 0.05)
            {
                touchSpinActive = false;
            }
        }
    }
}
