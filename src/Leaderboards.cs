using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ProtoModels.PlayerPositions;

namespace ProtoModels.PlayerPositions {
	public class PlayerPosition {
		public string pid;
		public string name;
		public int position;
		public int score;
	}
}

/// <summary>
/// The opponents already played in network matches (pid and room), saved under persistentDataPath.
/// </summary>
public class PlayedGamesManager : SingletonInit<PlayedGamesManager> {

	List<string> played = new List<string>();

	static string FilePath { get { return Application.persistentDataPath + "/playedGames.txt"; } }

	protected override void Init() {
		if (File.Exists(FilePath)) played.AddRange(File.ReadAllLines(FilePath));
	}

	public bool IsGamePlayed(string pid) {
		return played.Exists(line => line.Split(' ')[0] == pid);
	}

	public void OnGamePlayed(string pid, int roomType) {
		played.Add(pid + " " + roomType);
		File.WriteAllLines(FilePath, played);
	}
}

/// <summary>
/// The leaderboard positions last fetched, by pid, so a new fetch can show the change.
/// </summary>
public class LeaderboardPositionInfoManager : BehaviourSingletonInit<LeaderboardPositionInfoManager> {

	Dictionary<string, PlayerPosition> cache = new Dictionary<string, PlayerPosition>();

	public PlayerPosition TryGetPlayerFromCachedList(string pid) {
		PlayerPosition position;
		return pid != null && cache.TryGetValue(pid, out position) ? position : null;
	}

	public void ClearPlayerCache() {
		cache.Clear();
	}

	public void CachePlayer(PlayerPosition position) {
		cache[position.pid] = position;
	}
}

/// <summary>
/// A player's leaderboard position as the server gives it, with the change since the old one.
/// </summary>
public class LeaderboardPositionDisplay : MonoBehaviour {

	public class OldPositionInfo {
		public bool hasOldPosition;
		public PlayerPosition oldPosition;
	}

	public UILabel label;

	public void FetchPlayerInfo(string pid, OldPositionInfo old) {
		label.text = "...";
		BehaviourSingletonInit<GGServerRequestsBackend>.instance.GetPlayerPosition(pid, delegate(GGServerRequestsBackend.ServerRequest answer) {
			if (!answer.found) {
				label.text = "Not ranked yet";
				return;
			}
			PlayerPosition position = new PlayerPosition { pid = pid, name = answer.name, position = answer.position, score = answer.score };
			BehaviourSingletonInit<LeaderboardPositionInfoManager>.instance.CachePlayer(position);
			string change = "";
			if (old.hasOldPosition && old.oldPosition.position != position.position) {
				int up = old.oldPosition.position - position.position;
				change = up > 0 ? " (up " + up + ")" : " (down " + (-up) + ")";
			}
			label.text = "#" + position.position + " " + position.name + " " + position.score + change;
		});
	}
}
