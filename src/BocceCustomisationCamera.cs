/*
 * Orbits the camera around the display point for the bocce part being customised and, each frame,
 * eases the bocce holder toward that point's pose. The destination starts as the first entry of
 * camTransforms. It changes when SetNewDestination picks the entry for a part type, and
 * ResetCamPosition restores the first entry. ExecuteInEditMode makes it run in the editor too.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[ExecuteInEditMode]
public class BocceCustomisationCamera : MonoBehaviour {

	[Serializable] 
	public class BocceDisplayPositions{
		public BoccePropertyType type;
		public Transform camTransform;
		public Transform lookAtTransform;
		public Transform bocceTransform;
	}
	public float rotAngle = 0;
	public Transform bocceHolder;
	public float rotSpeed = 10;
	public List<BocceDisplayPositions> camTransforms = new List<BocceDisplayPositions>();
	BocceDisplayPositions destination;
	public float positionLerpVelocity = 10;
	public float rotationLerpVelocity = 10;
	/// <summary>
	/// Needs at least one entry in camTransforms, because the first entry is the default view.
	/// </summary>
	void OnEnable(){
		destination = camTransforms[0];
	}
	void Update(){
		rotAngle += Time.deltaTime*rotSpeed;
		// The orbit radius is the configured camera's horizontal distance from the bocce point, so
		// each display entry keeps its own framing while the angle keeps sweeping.
		float distance = destination.camTransform.position.HorizontalDistance(destination.bocceTransform.position);
		// With rotAngle at 90, the cosine is 0 and the sine is 1, so the camera sits a full radius
		// along +z from the base point. Its height comes from camTransform's y.
		Vector3 camTargetPos = destination.bocceTransform.position.OnGround() +
			new Vector3(Mathf.Cos(rotAngle*Mathf.Deg2Rad)*distance,destination.camTransform.position.y,Mathf.Sin(rotAngle*Mathf.Deg2Rad)*distance);

		transform.position = camTargetPos;
		transform.rotation = Quaternion.LookRotation(destination.lookAtTransform.position - camTargetPos);

		if (destination.bocceTransform != null) {
			// A Lerp factor of velocity times deltaTime closes a share of the remaining gap each
			// frame: 10 × 0.016 s moves it 16% of the way.
			bocceHolder.transform.position = Vector3.Lerp(bocceHolder.transform.position,destination.bocceTransform.position,positionLerpVelocity*Time.deltaTime);
			bocceHolder.transform.rotation = Quaternion.Lerp(bocceHolder.transform.rotation,destination.bocceTransform.rotation,rotationLerpVelocity*Time.deltaTime);
		}
	}
	BocceDisplayPositions GetDisplayPositionForType(BoccePropertyType type){
		foreach (BocceDisplayPositions displayPosition in camTransforms) {
			if(displayPosition.type == type){
				return displayPosition;
			}
		}
		return null;
	}
	/// <summary>
	/// The first matching entry wins, and if nothing matches the current destination is kept.
	/// </summary>
	public void SetNewDestination(BoccePropertyType type){	
		foreach (BocceDisplayPositions displayPosition in camTransforms) {
			if(displayPosition.type == type){
				destination = displayPosition;
				break;
			}
		}
	}
	public void ResetCamPosition(){
		destination = camTransforms[0];
	}
}
