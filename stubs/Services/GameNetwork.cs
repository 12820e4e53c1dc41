// Stands in for the platform sign-in and leaderboard service (not the realtime GGNetwork): prints what it is asked.
using UnityEngine;

public class GameNetwork
{
	static GameNetwork _instance;
	public static GameNetwork instance => _instance ??= new GameNetwork();

	public void authenticate() => Debug.Log("GameNetwork: authenticate");
	public void reportScore(float score) => Debug.Log("GameNetwork: reportScore " + score);
	public void showLeaderboard() => Debug.Log("GameNetwork: showLeaderboard");
}
