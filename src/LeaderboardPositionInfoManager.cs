using System.Collections.Generic;
using ProtoModels.PlayerPositions;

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
