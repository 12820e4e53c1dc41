using UnityEngine; 
using System;
using ProtoModels;
using ProtoSerializer;


public class MultiplayerController : MonoBehaviour {
	
	
	private static MultiplayerController instance_;

	/// <summary>
	/// Name of the file for the multiplayer profile; no code here reads or writes it yet.
	/// </summary>
	private static String Filename = "multiplayerProfile.bytes";

}
