/*
 * Routes an incoming message by its type code. A handshake carries no payload: it notifies
 * onAllActionMessages and then onHandShake. Intro, ThrowBall and ChooseThrowDir each build their
 * message struct, deserialize it from the network and pass it to the matching callback if one is
 * set. Any other type code is ignored.
 */
using UnityEngine;

public class StandardDeserializer : GGNetworkDeserializer
{
	void GGNetworkDeserializer.Deserialize(int type,GGNetwork network)
	{
		// Enum values are compared as bytes against the int type code.
		if (type == (byte)GGNetwork.GGMessageType.HandShake) {
			CallOnActionMessage(onHandShake,type);
		}
		else if (type == (byte)GGNetwork.GGMessageType.Intro) {
			MIntro msg = new MIntro ();
			msg.Deserialize (network);

			if (onIntro != null) {
				onIntro (msg);
			}
		}
		else if (type == (byte)GGNetwork.GGMessageType.ThrowBall) {
			MThrowBall msg = new MThrowBall ();
			msg.Deserialize (network);

			if (onThrowBall != null) {
				onThrowBall (msg);
			}
		}
		else if (type == (byte)GGNetwork.GGMessageType.ChooseThrowDir) {
			MChooseThrowDir msg = new MChooseThrowDir ();
			msg.Deserialize (network);
			
			if (onChooseThrowDir != null) {
				onChooseThrowDir (msg);
			}
		}
	}

	/// <summary>
	/// The catch-all callback runs before the specific one; only the handshake branch goes through
	/// here.
	/// </summary>
	private void CallOnActionMessage(OnAction action, int type)
	{
		if (onAllActionMessages != null) {
			onAllActionMessages(type);
		}
		if (action != null) {
			action();
		}
	}
	
	public delegate void OnIntro(MIntro intro);
	public OnIntro onIntro;
	
	public delegate void OnAction();
	public OnAction onHandShake;

	public delegate void OnAllAction(int type);
	public OnAllAction onAllActionMessages;
	
	public delegate void OnThrowBall(MThrowBall tb);
	public OnThrowBall onThrowBall;

	public delegate void OnChooseThrowDir(MChooseThrowDir ctd);
	public OnChooseThrowDir onChooseThrowDir;
}
