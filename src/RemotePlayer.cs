/*
 * Drives the opponent's player on this client from network messages. StartThrow shows a
 * half-transparent arrow at the idle position. RemoteArrowUpdate sets the aim target, Update eases
 * the arrow toward it each frame while inThrow is set, and ThrowBall applies the received position
 * and velocity and reports the throw to the match. CreateBall dresses the balls with looks taken
 * from multiplayer parameters or the single-player opponent config.
 */
using UnityEngine;

public class RemotePlayer : PlayerBase {

	Plane floor;
	
	private Vector3 remotePointingPosition = Vector3.zero;
	private Vector3 remoteStartingPosition = Vector3.zero;
	public float minThrowZ = 7f;

	void Awake ()
	{
		Init ();
	
		// Horizontal plane facing up at height 0.5.
		floor = new Plane (Vector3.up, new Vector3(0,0.5f,0));
		
	}

	protected override void StartThrow ()
	{
		ball.ResetPositionTo(IdleBallPosition);
		arrow.SetOrigin (ball.transform.position);
		arrow.PointToIdle ();
		
		arrow.Hide (false);
		arrow.HideExtension (true);
		
		Color col = PlayerColor;
		col.a = 0.5f;
		arrow.bocce = null;
		arrow.SetColor (col);

		StartRemotePointing ();
		
		inThrow = true;
	}

	public void ThrowBall(MThrowBall tb)
	{
		// A throw with zero velocity is ignored, so the arrow stays shown and inThrow is
		// unchanged.
		if (tb.ballVelocity == Vector3.zero)
			return;

		ball.RemoteBallUpdate (tb.ballPosition, tb.ballVelocity);

		arrow.Hide (true);
		
		// BallThrown is reported only while a throw is in progress, and inThrow is cleared
		// afterwards, so a repeated message is not reported twice.
		if (inThrow) {
			match.BallThrown (ball);
		}
		
		inThrow = false;
	}
	
	public void ChooseThrowDir(MChooseThrowDir ctd)
	{
	}

	private void StartRemotePointing()
	{
		remoteStartingPosition = arrow.IdlePosition ();
		remotePointingPosition = arrow.IdlePosition ();
	}
	
	public void RemoteArrowUpdate(Vector3 newPosition)
	{
		remotePointingPosition = newPosition;
	}
	
	void Update () {
	
		if (inThrow) {
			// Moves 4×deltaTime of the remaining distance each frame, about 0.067 at 60 fps, which
			// smooths jumps between network updates.
			remoteStartingPosition = Vector3.Lerp(remoteStartingPosition, remotePointingPosition, 4 * Time.deltaTime);
			arrow.PointTo(remoteStartingPosition);
		}
	}

	public override BallBase CreateBall (GameObject ballPrefab)
	{
		GameObject ballObject = (GameObject)GameObject.Instantiate (ballPrefab);
		BallBase ballBase = ballObject.GetComponent<BallBase>();
		if (!ballBase.isJack) {
			ballBase.PlayerTag = PlayerTag;

			if(MatchController.InitParameters.multiplayerParams.bocceInfo.Count > 0) {
				foreach(SinglePlayerBocceConfig.BoccePartInfo bpi in MatchController.InitParameters.multiplayerParams.bocceInfo) 
				{
					ballBase.AssembleBall(bpi.lookIndex, (int)bpi.type);
				}
			} else {
				// The modulo wraps the opponent index into range; for example, 5 with 3 configs
				// selects config 2.
				int bocceType = MatchController.InitParameters.SinglePlayerOpponentBocce % SinglePlayerBocceConfig.instance.bocce.Count;

				foreach(SinglePlayerBocceConfig.BoccePartInfo bpi in SinglePlayerBocceConfig.instance.bocce[bocceType].parts) 
				{
					ballBase.AssembleBall(bpi.lookIndex, (int)bpi.type);
				}
			}

			ballBase.SetBallColor(PlayerColor);
		}
		
		return ballBase;
	}
}
