/*
 * Trigger volume that drowns a ball by calling BallDrowned on the entering collider.
 */
using UnityEngine;

public class BallOutsideBounds : MonoBehaviour
{	
	protected virtual void OnTriggerEnter (Collider other) 
	{
		other.GetComponent<BallBase>().BallDrowned();
	}
	
	protected virtual void OnTriggerStay (Collider other) 
	{		
	}
	
	protected virtual void OnTriggerExit (Collider other) 
	{
	}
}
