// Stands in for the analytics service: prints every event it is sent.
using UnityEngine;

public class Analytics
{
	static Analytics _instance;
	public static Analytics instance => _instance ??= new Analytics();

	static void Log(string e, params object[] args) => Debug.Log(("Analytics: " + e + " " + string.Join(" ", args)).TrimEnd());

	public void OnRateDialogClosed(bool rated) => Log("OnRateDialogClosed", rated);
	public void PassAndPlayGameStart() => Log("PassAndPlayGameStart");
	public void PlayerReachedNewLevel() => Log("PlayerReachedNewLevel");
	public void ReportArcadeGameEnd(string difficulty) => Log("ReportArcadeGameEnd", difficulty);
	// league is the game's LeagueController (stand-ins cannot name game types).
	public void ReportLeagueFinish(int ranking, object league) => Log("ReportLeagueFinish", ranking, league);
	public void ReportMultiplayerDuration(string roomType, float duration) => Log("ReportMultiplayerDuration", roomType, duration);
	public void ReportMultiplayerMatchEnd(string roomType) => Log("ReportMultiplayerMatchEnd", roomType);
	public void ReportMultiplayerMatchStart() => Log("ReportMultiplayerMatchStart");
	public void ReportMultiplayerRematch(string roomType, bool bothAccepted) => Log("ReportMultiplayerRematch", roomType, bothAccepted);
	public void ReportPassAndPlayGameEnd() => Log("ReportPassAndPlayGameEnd");
	public void ReportScreen(string screen) => Log("ReportScreen", screen);
	// tournament is the game's Tournament.
	public void ReportTournamentGameEnd(object tournament) => Log("ReportTournamentGameEnd", tournament);
}
