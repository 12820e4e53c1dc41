/*
 * Sets the label to "..." and asks the server backend for the pid's position. The answer either
 * reads "Not ranked yet" or is cached in LeaderboardPositionInfoManager and written out with its
 * change against the old position passed in.
 */
using UnityEngine;
using ProtoModels.PlayerPositions;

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
				// A smaller position is better. From old 7 to new 4, up is 3 and the label reads "
				// (up 3)"; from 4 to 7, up is -3 and it reads " (down 3)".
				int up = old.oldPosition.position - position.position;
				change = up > 0 ? " (up " + up + ")" : " (down " + (-up) + ")";
			}
			label.text = "#" + position.position + " " + position.name + " " + position.score + change;
		});
	}
}
