using UnityEngine;

public interface DisconnectHandlerDelegate {
	void OnGameShouldFinishBecauseOfDisconnect(bool currentPlayerForfeited, string msg);
	void OnDisconnect();
	void OnReconnect(bool currentPlayerWasWaiting);
	bool isGameRunning();
	void UpdateWaitingTime(float timeRemaining);
	void StopShowingWaitingTime();
}

/// <summary>
/// Watches the match's connection. When either side drops, both meet again in the support room: the
/// side still connected waits there, the side that dropped reconnects to it. Whoever is not back
/// in time loses the match.
/// </summary>
public class DisconnectHandler : MonoBehaviour {

	// Seconds the match waits for a player to come back; counted while the match is frozen.
	const float waitingTime = 20;

	DisconnectHandlerDelegate handlerDelegate;
	string supportRoomNameGUID;
	GGNetwork net;
	float timeRemaining;
	float nextReconnect;
	bool stopped;
	bool waitingInSupportRoom;

	public bool isConnectionOk { get; private set; }
	public bool hasExitedInThisChain { get; private set; }
	public bool hasOpponentExitedInThisChain { get; private set; }

	public void Init(DisconnectHandlerDelegate handlerDelegate, string supportRoomNameGUID) {
		this.handlerDelegate = handlerDelegate;
		this.supportRoomNameGUID = supportRoomNameGUID;
		net = GGNetwork.instance;
		isConnectionOk = true;
	}

	/// <summary>
	/// Leaves the room on purpose (the app goes to the background); this side then has to come back.
	/// </summary>
	public void StopServer() {
		stopped = true;
		net.StopServer();
	}

	public void ReconnectToServer() {
		stopped = false;
		nextReconnect = 1;
		net.JoinRoom(supportRoomNameGUID);
	}

	void Update() {
		// Nothing to watch once the game is over or the match itself has left the room.
		if (!handlerDelegate.isGameRunning() || (net.isStopped && !stopped)) return;
		bool connected = net.isConnected;
		int others = net.ConnectedPlayers();
		if (isConnectionOk) {
			if (connected && others > 0) return;
			isConnectionOk = false;
			timeRemaining = waitingTime;
			hasExitedInThisChain |= !connected;
			hasOpponentExitedInThisChain |= connected;
			waitingInSupportRoom = connected;
			handlerDelegate.OnDisconnect();
			if (connected) net.JoinRoom(supportRoomNameGUID);
			else nextReconnect = 0;
			return;
		}
		if (connected && net.isInRoom && others > 0) {
			isConnectionOk = true;
			handlerDelegate.StopShowingWaitingTime();
			handlerDelegate.OnReconnect(waitingInSupportRoom);
			hasExitedInThisChain = false;
			hasOpponentExitedInThisChain = false;
			return;
		}
		timeRemaining -= Time.unscaledDeltaTime;
		handlerDelegate.UpdateWaitingTime(timeRemaining);
		if (timeRemaining <= 0) {
			handlerDelegate.StopShowingWaitingTime();
			if (waitingInSupportRoom) {
				handlerDelegate.OnGameShouldFinishBecauseOfDisconnect(false, "Your opponent did not come back. You win!");
			} else {
				handlerDelegate.OnGameShouldFinishBecauseOfDisconnect(true, "Disconnected! You forfeit the match!");
			}
			return;
		}
		if (!connected && !stopped) {
			nextReconnect -= Time.unscaledDeltaTime;
			if (nextReconnect <= 0) ReconnectToServer();
		}
	}
}
