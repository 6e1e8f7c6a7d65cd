/*
 * Drifts a cloud along its negative right axis at a random speed between 7 and 20 units per
 * second, wrapping it from m_RightX back to m_LeftX.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Menus/Main Menu Cloud")]
public class MainMenuCloud : MonoBehaviour {

   private const float MIN_CLOUD_SPEED = 7.0f;
   private const float MAX_CLOUD_SPEED = 20.0f;
   public float m_LeftX;
   public float m_RightX;
   
   private float m_Speed;
   
	// Use this for initialization
	void Start () {
	   m_Speed = UnityEngine.Random.Range(MIN_CLOUD_SPEED, MAX_CLOUD_SPEED);
	}
	
	// Update is called once per frame
	void Update () {
	   transform.position += -(transform.right ) * (m_Speed * Time.deltaTime);
	   // Each wrap keeps y and z and rerolls the speed, so clouds vary per pass.
	   if (transform.position.x >= m_RightX)
	   {
	      transform.position = new Vector3(m_LeftX, transform.position.y, transform.position.z);
	      m_Speed = UnityEngine.Random.Range(MIN_CLOUD_SPEED, MAX_CLOUD_SPEED);
	   }
	}
}
