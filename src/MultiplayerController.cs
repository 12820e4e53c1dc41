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

	public MultiplayerRoomType roomType;
	public UILabel status;

	private StandardDeserializer deserializer;
	private string supportRoomNameGUID;
	private bool searching;
	private bool introSent;

	/// <summary>
	/// Looks for an opponent: joins a room of roomType on the room server; both players send their intro
	/// once the other is there.
	/// </summary>
	public void OnClick() {
		if (searching) {
			return;
		}
		// As for a rematch, a player needs the room's fee to play.
		int fee = MultiplayerRooms.instance.FindRoomByType(roomType).fee;
		if (GGPlayerSettings.instance.Model.coins < fee) {
			status.text = "You need " + fee + " coins to play";
			return;
		}
		GGNetwork.instance.StopServer();
		GGNetwork.instance.JoinRandomRoom(roomType.ToString());
		if (!GGNetwork.instance.isConnected) {
			status.text = "Cannot reach the server";
			return;
		}
		deserializer = new StandardDeserializer();
		deserializer.onIntro = OnIntro;
		supportRoomNameGUID = Guid.NewGuid().ToString();
		searching = true;
		introSent = false;
		status.text = "Looking for an opponent...";
	}

	void Update() {
		if (!searching) {
			return;
		}
		GGNetwork net = GGNetwork.instance;
		// An opponent who left before the intros is replaced by the next one to join the room.
		if (net.ConnectedPlayers() == 0) {
			introSent = false;
		}
		else if (!introSent) {
			introSent = true;
			SendIntro(net);
		}
		// Stops at the opponent's intro: what follows is the match's.
		while (searching && net.HasData()) {
			net.PollMessage(deserializer);
		}
	}

	private void SendIntro(GGNetwork net) {
		GGPlayerSettings settings = GGPlayerSettings.instance;
		MIntro intro = new MIntro();
		intro.InitBocceInfoWithPlayerSetting();
		intro.version = MIntro.currentVersion;
		intro.timeStamp = Time.time;
		intro.myFlag = settings.Model.flag;
		intro.myName = settings.Name();
		intro.eloRank = settings.Model.eloRating;
		intro.multiplayerWins = settings.Model.multiplayerWins;
		intro.multiplayerLoses = settings.Model.multiplayerLoses;
		intro.level = settings.Level();
		intro.opponentCoins = settings.Model.coins;
		intro.supportRoomNameGUID = supportRoomNameGUID;
		intro.opponentPid = BehaviourSingletonInit<GGServerRequestsBackend>.instance.pid;
		intro.bocceId = ScriptableObjectSingleton<BocceShopConfig>.instance.GetUsedBocce().id;
		intro.Send(net);
	}

	/// <summary>
	/// Both sides compare the two support-room GUIDs the same way: the smaller one's player starts, and
	/// names the room both reconnect to.
	/// </summary>
	private void OnIntro(MIntro intro) {
		searching = false;
		bool iStart = string.CompareOrdinal(supportRoomNameGUID, intro.supportRoomNameGUID) < 0;
		MatchController.MatchParameters.MultiplayerParams mp = new MatchController.MatchParameters.MultiplayerParams();
		mp.opponentName = intro.myName;
		mp.opponentFlag = intro.myFlag;
		mp.activeTag = iStart ? 0 : 1;
		mp.eloRank = intro.eloRank;
		mp.multiplayerWins = intro.multiplayerWins;
		mp.multiplayerLoses = intro.multiplayerLoses;
		mp.multiplayerLosesKnown = MIntro.KnowsLoses(intro.version);
		mp.roomType = roomType;
		mp.opponentLevel = intro.level;
		mp.opponentCoins = intro.opponentCoins;
		mp.multiplayerVersion = intro.version;
		mp.player1Pid = BehaviourSingletonInit<GGServerRequestsBackend>.instance.pid;
		mp.player2Pid = intro.opponentPid;
		mp.setBocceInfo(intro.bocceInfo);
		mp.supportRoomNameGUID = iStart ? supportRoomNameGUID : intro.supportRoomNameGUID;
		mp.intro = intro;
		mp.opponentBocceId = intro.bocceId;

		MatchController.MatchParameters p = new MatchController.MatchParameters();
		p.SetMultiplayer(mp);
		ScreenNavigation.instance.LoadMatch(p);
	}
}
