/*
 * Full match-state snapshot for a GameSync message: turn, scores, jack, thrown balls, the ball in
 * flight and camera flags. InitBallData fills the ball records from live BallBase objects, while
 * the caller sets activePlayerTag, the scores and isCamMoving directly. Deserialize reads the
 * fields in exactly the order Send writes them. The jack and in-throw records follow a bool and
 * are present only when it is true, and the thrown list is length-prefixed. After either
 * InitBallData or Deserialize, jack and inThrowBall are non-null even when their flags are false.
 */
using UnityEngine;
using System.Collections.Generic;

public struct MGameSync {
	public int activePlayerTag;
	public int p1Score;
	public int p2Score;

	public bool isJackThrown;
	public BallData jack;
	public List<BallData> thrown;

	public bool inThrow;
	public BallData inThrowBall;

	public bool isCamMoving;
	public bool trackingBall;

	/// <summary>
	/// The jack argument is dereferenced only when isJackThrown is true, and inThrowBall only when
	/// inThrow is true. trackingBall becomes true if the thrown jack or any thrown ball is
	/// tracking; the in-throw ball is not checked.
	/// </summary>
	public void InitBallData(bool isJackThrown, BallBase jack, List<BallBase> balls, bool inThrow, BallBase inThrowBall)
	{
		this.trackingBall = false;

		this.isJackThrown = isJackThrown;
		this.jack = new BallData ();
		if (isJackThrown) {
			SetBallData(this.jack, jack);
			if (jack.trackingBall) {
				trackingBall = true;
			}
		}

		this.thrown = new List<BallData> ();
		foreach(BallBase ball in balls)
		{
			BallData bd = new BallData();
			SetBallData(bd, ball);
			this.thrown.Add(bd);
			if (ball.trackingBall) {
				trackingBall = true;
			}
		}

		this.inThrow = inThrow;
		this.inThrowBall = new BallData ();
		if (inThrow) {
			SetBallData(this.inThrowBall, inThrowBall);
		}
	}
	
	
	public void Send(GGNetwork network) {
		network.BeginWrite ((int)GGNetwork.GGMessageType.GameSync);
		
		network.AddInt (activePlayerTag);
		network.AddInt (p1Score);
		network.AddInt (p2Score);

		network.AddBool (isJackThrown);
		if (isJackThrown) {
			SendBallData(this.jack, network);
		}

		// The count is written before the records so that Deserialize knows how many to read.
		network.AddInt (thrown.Count);
		foreach (BallData ball in thrown) {
			SendBallData(ball, network);
		}

		network.AddBool (inThrow);
		if (inThrow) {
			SendBallData(this.inThrowBall, network);
		}

		network.AddBool (isCamMoving);
		network.AddBool (trackingBall);


		network.EndWrite ();
		network.Send (true, (byte) GGNetwork.NetworkEventRaiseOptions.ReceiverGroup.Others);
	}
	
	
	public void Deserialize(GGNetwork network)
	{
		activePlayerTag = network.GetInt ();
		p1Score = network.GetInt ();
		p2Score = network.GetInt ();

		isJackThrown = network.GetBool ();
		this.jack = new BallData ();
		if (isJackThrown) {
			GetBallData(this.jack, network);
		}

		int thrownCount = network.GetInt ();
		this.thrown = new List<BallData> ();
		for(int i = 0; i < thrownCount; i++) {
			BallData ball = new BallData();
			GetBallData(ball, network);
			this.thrown.Add(ball);
		}

		this.inThrow = network.GetBool ();
		this.inThrowBall = new BallData ();
		if (inThrow) {
			GetBallData(this.inThrowBall, network);
		}

		this.isCamMoving = network.GetBool ();
		this.trackingBall = network.GetBool ();
	}
	
	
	/// <summary>
	/// Writes seven fields per record; ballID is never taken from the data, and a present ball
	/// sends 0 in its place. A null ball writes -1, zero vectors and false to keep the same size.
	/// </summary>
	public void SendBallData(BallData ball, GGNetwork network)
	{
		if (ball != null) {
			network.AddInt(0);
			network.AddInt(ball.ballActive);
			network.AddVector3(ball.ballPosition);
			network.AddVector3(ball.ballVelocity);
			network.AddVector3(ball.startPosition);
			network.AddInt(ball.playerTag);
			network.AddBool(ball.isDrowned);
		}
		else {
			network.AddInt(-1);
			network.AddInt(-1);
			network.AddVector3(Vector3.zero);
			network.AddVector3(Vector3.zero);
			network.AddVector3(Vector3.zero);
			network.AddInt(-1);
			network.AddBool(false);
		}
	}
	
	/// <summary>
	/// Clears the ball, then reads the seven fields in SendBallData's order, so a received present
	/// ball ends with ballID 0.
	/// </summary>
	public void GetBallData(BallData ball, GGNetwork network)
	{
		ball.ClearBall ();
		ball.ballID = network.GetInt ();
		ball.ballActive = network.GetInt ();
		ball.ballPosition = network.GetVector3 ();
		ball.ballVelocity = network.GetVector3 ();
		ball.startPosition = network.GetVector3();
		ball.playerTag = network.GetInt();
		ball.isDrowned = network.GetBool ();
	}

	/// <summary>
	/// Leaves ballID untouched; ballActive is 1 when the GameObject is active itself and 0
	/// otherwise.
	/// </summary>
	public void SetBallData(BallData ballData, BallBase ballBase)
	{
		ballData.ballActive = (ballBase.gameObject.activeSelf ? 1 : 0);
		ballData.ballPosition = ballBase.transform.position;
		ballData.ballVelocity = ballBase.GetComponent<Rigidbody>().velocity;
		ballData.startPosition = ballBase.startPosition;
		ballData.playerTag = ballBase.PlayerTag;
		ballData.isDrowned = ballBase.HasDrowned();
	}
}
