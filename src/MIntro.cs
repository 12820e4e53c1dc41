/*
 * Introduction message carrying a player's profile, statistics, bocce look choice and
 * room/opponent identifiers. Send always writes every field. Deserialize reads the sender's
 * version first and uses it, through the static version predicates, to decide which fields follow.
 * The same predicates let other code switch features based on the peer's version.
 */
using System.Collections.Generic;
using UnityEngine;

public struct MIntro {
	/// <summary>
	/// Version this build reports; it also limits which bocce looks InitBocceInfoWithPlayerSetting
	/// may select.
	/// </summary>
	public const int currentVersion = 8;
	
	public int version;
	public float timeStamp;
	public int myFlag;
	public string myName;
	public float eloRank;
	public int multiplayerWins;
	public int multiplayerLoses;
	public int level;
	public int opponentCoins;
	public string supportRoomNameGUID;
	public string opponentPid;
	public string bocceId;
	public List<SinglePlayerBocceConfig.BoccePartInfo> bocceInfo;

	/// <summary>
	/// Appends one entry per configured bocce part to any entries already present. Each look index
	/// is the player's active index, capped at the last look available for currentVersion. For
	/// example, an active index of 5 with 3 available looks gives 2.
	/// </summary>
	public void InitBocceInfoWithPlayerSetting()
	{
		if (bocceInfo == null) {
			bocceInfo = new List<SinglePlayerBocceConfig.BoccePartInfo>();
		}

		//currently all parts are mandatory
		foreach(BocceModelConfig.BoccePart part in BocceModelConfig.instance.bocceModels) 
		{
			SinglePlayerBocceConfig.BoccePartInfo bpi = new SinglePlayerBocceConfig.BoccePartInfo();
			bpi.lookIndex = GGPlayerSettings.instance.BoccePropertyForType(part.type).activeIndex;
			bpi.type = part.type;
			bpi.lookIndex = Mathf.Min(bpi.lookIndex, part.versions.getCountForVersion(MIntro.currentVersion, part.look.Count) - 1);
			bocceInfo.Add(bpi);
		}
	}

	public float multiplayerWinPercent
	{
		get 
		{
			// Ratio from 0 to 1; for example, 3 wins and 1 loss give 0.75, and with no games it
			// returns 0 instead of dividing by zero.
			int games = multiplayerWins + multiplayerLoses;
			if (games == 0)
			{
				return 0f;
			}
			return (float)multiplayerWins / games;
		}
	}
	
	
	/// <summary>
	/// Each predicate is a threshold on the peer's version: losses from 1, coins from 3, waiting
	/// from 5, chain disconnects from 6, pid from 7, and bocce id from the bocceInfo enum value.
	/// </summary>
	public static bool KnowsLoses(int version)
	{
		return version > 0;
	}
	
	public static bool KnowsCoins(int version)
	{
		return version > 2;
	}
	
	public static bool WaitOnStart(int version)
	{
		return (version > 4);
	}
	
	public static bool WaitOnDisconnect(int version)
	{
		return (version > 4);
	}
	
	public static bool CanDoChainDisconnects(int version)
	{
		return (version > 5);
	}

	public static bool HasPidInIntro(int version)
	{
		return (version >= 7);
	}

	public static bool HasBocceInIntro(int version)
	{
		return (version >= (int)GGVersionConfig.Version.bocceInfo);
	}

	public void Send(GGNetwork network)
	{
		network.BeginWrite ((int)GGNetwork.GGMessageType.Intro);
		
		network.AddInt (version);
		network.AddFloat (timeStamp);
		network.AddInt (myFlag);
		network.AddString (myName);
		network.AddFloat (eloRank);
		network.AddInt (multiplayerWins);
		network.AddInt (multiplayerLoses);
		network.AddInt (level);
		network.AddInt (opponentCoins);

		// bocceInfo must be non-null here; the count prefix lets the reader know how many
		// index/type pairs follow.
		network.AddInt (bocceInfo.Count);
		for(int i = 0; i < bocceInfo.Count; i++)
		{
			network.AddInt(bocceInfo[i].lookIndex);
			network.AddInt((int)bocceInfo[i].type);
		}
		
		network.AddString (supportRoomNameGUID);
		network.AddString (opponentPid);
		network.AddString (bocceId);
		
		network.EndWrite ();
		network.Send (true, (byte) GGNetwork.NetworkEventRaiseOptions.ReceiverGroup.Others);
	}
	
	
	public void Deserialize(GGNetwork network)
	{
		// Entries are appended to any existing list, so a freshly constructed struct starts empty.
		if (bocceInfo == null) {
			bocceInfo = new List<SinglePlayerBocceConfig.BoccePartInfo> ();
		}

		version = network.GetInt ();
		timeStamp = network.GetFloat ();
		myFlag = network.GetInt ();
		myName = network.GetString ();
		// Elo rank and wins depend on the network's current protocol version rather than the
		// received version field; fields that are skipped keep their previous values.
		if (network.curMessageProtocolVersion > 0) {
			eloRank = network.GetFloat ();
			multiplayerWins = network.GetInt ();
		}
		if (MIntro.KnowsLoses (version))
		{
			multiplayerLoses = network.GetInt ();
		}
		if (version > 1) {
			level = network.GetInt ();
		}
		if (MIntro.KnowsCoins (version)) {
			opponentCoins = network.GetInt ();
		}
		// From version 5, the bocce list and the support room GUID arrive together, in the order
		// Send writes them.
		if (version > 4) {
			int size = network.GetInt();
			for(int i = 0; i < size; i++)
			{
				SinglePlayerBocceConfig.BoccePartInfo bpi = new SinglePlayerBocceConfig.BoccePartInfo();
				bpi.lookIndex = network.GetInt();
				bpi.type = (BoccePropertyType)network.GetInt();
				bocceInfo.Add(bpi);
			}
			supportRoomNameGUID = network.GetString ();
		} 
		if (MIntro.HasPidInIntro (version)) {
			opponentPid = network.GetString ();
		}
		if (HasBocceInIntro (version)) {
			bocceId = network.GetString();
		}
	}
}
