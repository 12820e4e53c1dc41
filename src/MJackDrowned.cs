/*
 * Carries the jack's position as a JackDrowned message: Send logs, writes the vector and sends it
 * to the Others receiver group, and Deserialize reads it back.
 */
using UnityEngine;

public struct MJackDrowned {
	public Vector3 JackPosition;
	
	public void Send(GGNetwork network) {
		Debug.Log ("Sending jack drowned message");
		network.BeginWrite ((int)GGNetwork.GGMessageType.JackDrowned);
		
		network.AddVector3 (JackPosition);
		
		network.EndWrite ();
		network.Send (true, (byte) GGNetwork.NetworkEventRaiseOptions.ReceiverGroup.Others);
	}
	
	
	public void Deserialize(GGNetwork network)
	{
		JackPosition = network.GetVector3 ();
	}
}
