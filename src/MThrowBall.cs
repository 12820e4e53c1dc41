/*
 * Carries a throw as an id, a start position and a velocity. Send writes them in that order as a
 * ThrowBall message to the Others receiver group, and Deserialize reads them back in the same
 * order.
 */
using UnityEngine;

public struct MThrowBall {
	public int ballID;
	public Vector3 ballPosition;
	public Vector3 ballVelocity;

	public void Send(GGNetwork network) {
		Debug.Log ("Sending Throw");
		network.BeginWrite ((int)GGNetwork.GGMessageType.ThrowBall);
		
		network.AddInt (ballID);
		network.AddVector3 (ballPosition);
		network.AddVector3 (ballVelocity);
		
		network.EndWrite ();
		network.Send (true, (byte) GGNetwork.NetworkEventRaiseOptions.ReceiverGroup.Others);
	}
	
	
	public void Deserialize(GGNetwork network)
	{
		ballID = network.GetInt ();
		ballPosition = network.GetVector3 ();
		ballVelocity = network.GetVector3 ();
	}
}
