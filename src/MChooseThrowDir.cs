/*
 * Carries one aiming point as a ChooseThrowDir message: Send writes it to the Others receiver
 * group, passing false as the first Send argument, and Deserialize reads it back.
 */
using UnityEngine;

public struct MChooseThrowDir {
	public Vector3 activePoint;
	
	public void Send(GGNetwork network) {
		network.BeginWrite ((int)GGNetwork.GGMessageType.ChooseThrowDir);
		
		network.AddVector3 (activePoint);
		
		network.EndWrite ();
		network.Send (false, (byte) GGNetwork.NetworkEventRaiseOptions.ReceiverGroup.Others);
	}
	
	
	public void Deserialize(GGNetwork network)
	{
		activePoint = network.GetVector3 ();
	}
}
