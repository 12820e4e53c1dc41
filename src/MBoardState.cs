/*
 * Snapshot of ball positions and velocities exchanged as a BoardState message. Send writes the
 * records straight from live BallBase objects. Deserialize reads them into BallData slots that
 * Init() must already have created, since it clamps the count to balls.Count and writes into
 * existing entries. Each record holds an id flag, an active flag, a position and a velocity, and
 * the message ends with a -1 marker that the reader checks.
 */
using System.Collections.Generic;
using UnityEngine;

public struct MBoardState {
	public int ballsCount;

	public BallData jack;
	public List<BallData> balls;
	
	public int endMessage;


	/// <summary>
	/// Preallocates eight empty ball slots plus the jack so that Deserialize has somewhere to
	/// write.
	/// </summary>
	public void Init()
	{
		balls = new List<BallData> ();
		for(int i = 0; i < 8; i++) {
			balls.Add(new BallData());
		}
		jack = new BallData ();
	}


	/// <summary>
	/// Deep-copies another snapshot into fresh BallData objects; bs must hold at least eight balls,
	/// because entries 0 to 7 are read unconditionally.
	/// </summary>
	public void Init(MBoardState bs)
	{
		ballsCount = bs.ballsCount;
		endMessage = bs.endMessage;
		balls = new List<BallData> ();
		for(int i = 0; i < 8; i++) {
			BallData ball = new BallData();
			InitBallData(bs.balls[i],ball);
			balls.Add(ball);
		}
		jack = new BallData ();
		InitBallData (bs.jack, jack);
	}
	
	public void Send(List<BallBase> balls, BallBase jack, GGNetwork network) {

		network.BeginWrite ((int)GGNetwork.GGMessageType.BoardState);
		
		network.AddInt (balls.Count);

		SendBallData (jack, network);

		foreach (BallBase b in balls) {	
			SendBallData(b,network);
		}

		//end of message
		network.AddInt (-1);
		
		network.EndWrite ();
		network.Send (true, (byte) GGNetwork.NetworkEventRaiseOptions.ReceiverGroup.Others);
	}
	
	
	public void Deserialize(GGNetwork network)
	{
		// The clamp keeps the loop inside the preallocated slots; for example, a received -1
		// becomes 0, so only the jack is read.
		ballsCount = Mathf.Clamp (network.GetInt (), 0, balls.Count);

		GetBallData (jack, network);
		for(int i = 0; i < ballsCount; ++i) {
			GetBallData(balls[i],network);
		}

		endMessage = network.GetInt ();
		if (endMessage != -1) {
			Debug.LogError("Error!! message hasn't ended yet");
		}
	}


	/// <summary>
	/// A null ball still writes the same four fields (-1, -1 and two zero vectors), so every record
	/// has the same layout; a present ball sends 0 in the id slot.
	/// </summary>
	public void SendBallData(BallBase ball, GGNetwork network)
	{
		if (ball != null) {
			network.AddInt(0);
			network.AddInt((ball.gameObject.activeSelf ? 1 : 0));
			network.AddVector3(ball.transform.position);
			network.AddVector3(ball.GetComponent<Rigidbody>().velocity);
		}
		else {
			network.AddInt(-1);
			network.AddInt(-1);
			network.AddVector3(Vector3.zero);
			network.AddVector3(Vector3.zero);
		}
	}

	/// <summary>
	/// ClearBall runs first, then the fields are read in the exact order SendBallData writes them.
	/// </summary>
	public void GetBallData(BallData ball, GGNetwork network)
	{
		ball.ClearBall ();
		ball.ballID = network.GetInt ();
		ball.ballActive = network.GetInt ();
		ball.ballPosition = network.GetVector3 ();
		ball.ballVelocity = network.GetVector3 ();
	}

	/// <summary>
	/// Copies only the four networked fields from thatBall; startPosition, playerTag and isDrowned
	/// on thisBall are left as they were.
	/// </summary>
	public void InitBallData(BallData thatBall, BallData thisBall)
	{
		thisBall.ClearBall ();
		thisBall.ballID = thatBall.ballID;
		thisBall.ballActive = thatBall.ballActive;
		thisBall.ballPosition = thatBall.ballPosition;
		thisBall.ballVelocity = thatBall.ballVelocity;
	}
}

public class BallData
{
	public int ballID;
	public int ballActive;
	public Vector3 ballPosition;
	public Vector3 ballVelocity;
	
	public Vector3 startPosition;
	public int playerTag;
	public bool isDrowned;
	
	public BallData()
	{
	}
	
	/// <summary>
	/// Resets only the networked fields to -1 or zero; startPosition, playerTag and isDrowned keep
	/// their values.
	/// </summary>
	public void ClearBall()
	{
		ballID = -1;
		ballActive = -1;
		ballPosition = Vector3.zero;
		ballVelocity = Vector3.zero;
	}
}
