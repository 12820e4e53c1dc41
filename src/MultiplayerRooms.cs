using System.Collections.Generic;
using UnityEngine;

public enum MultiplayerRoomType {
	Beginner
}

/// <summary>
/// The rooms of network play (Resources/MultiplayerRooms): what a match there is played to, costs and pays.
/// </summary>
public class MultiplayerRooms : ScriptableObject {

	public class RoomInfo {
		public MultiplayerRoomType type;
		public int scoreToWin;
		public int EloRatingK;
		public int fee;
		public int prize;
		public float score;
	}

	public List<RoomInfo> rooms;

	static MultiplayerRooms instance_;
	public static MultiplayerRooms instance {
		get {
			if (instance_ == null) {
				instance_ = Resources.Load("MultiplayerRooms", typeof(MultiplayerRooms)) as MultiplayerRooms;
			}
			return instance_;
		}
	}

	public RoomInfo FindRoomByType(MultiplayerRoomType type) {
		return rooms.Find(room => room.type == type);
	}
}

public class GGVersionConfig {
	public enum Version {
		bocceInfo = 8
	}
}
