/*
 * Lets the local player aim by dragging. StartThrow parks the ball kinematic at the idle position
 * and shows the arrow. While the button is held, Update projects the pointer onto a floor plane at
 * height 0.5 to point the arrow, and releasing throws the ball toward the arrow's world point.
 * ThrowFromArrow rejects targets past minThrowZ and leaves inThrow set so aiming can resume.
 */
using UnityEngine;

public class HumanPlayer : PlayerBase {

	bool adjustingDirection;
	Plane floor;
	public float minThrowZ = 7;

	private BocceShopConfig.BocceConfig bocce {
		get {
			return BocceShopConfig.instance.GetUsedBocce();
		}
	}

	public override float minArrowDistanceForBall (BallBase ball)
	{
		if(ball.isJack) 
			return base.minArrowDistanceForBall(ball);
		
		return base.minArrowDistanceForBall(ball);
	}
	
	public override float maxArrowDistanceForBall (BallBase ball)
	{
		if(ball.isJack) 
			return base.maxArrowDistanceForBall(ball);

		// Non-jack balls get a longer arrow from the selected shop bocce; a powerExtend of 0.4
		// multiplies the maximum by 1.3.
		return base.maxArrowDistanceForBall(ball) * ( 1 + bocce.powerExtend * 0.75f);
	}
	
	void Awake() {					
		Init();
		
		floor = new Plane(Vector3.up, new Vector3(0, 0.5f, 0));
	}

	protected override void StartThrow ()
	{						
		ball.ResetPositionTo(IdleBallPosition);
		arrow.SetOrigin( ball.transform.position);		
		arrow.PointToIdle();
		arrow.Hide(false);
		
		var col = PlayerColor;
		col.a = 0.5f;
		
		arrow.bocce = bocce;
		arrow.SetColor(col);		
		
		inThrow = true;

		if (!ball.isJack) 
		{
			var bb = match.ui.bottomBocceBall;
			bb.SetBocceBall(BocceShopConfig.instance.GetUsedBocce());
			UITools.SetActive(bb, true);
		}
			
	}
	
	void ThrowFromArrow() 
	{
		float min = minArrowDistanceForBall(ball);
		float max = maxArrowDistanceForBall(ball);				
        Vector3 pos = arrow.worldPosition(min, max);
        adjustingDirection = false;
        // A rejected throw resets the arrow but keeps inThrow true, so the next press starts a new
        // aim.
        if (pos.z > minThrowZ)
        {
            //message:Throw the bocce foward!
            arrow.PointToIdle();
            return;
        }
		ball.ThrowBallToPosition(pos);		
		arrow.Hide(true);

		UITools.SetActive(match.ui.bottomBocceBall, false);

		inThrow = false;
	}

	
	// Update is called once per frame
	void Update () 
	{	
		if (match.isPaused)
        {
            return;
        }
        
		if(!inThrow)
			return;

        bool pressed = InputControl.mouseButton;

        // A press starts aiming, and the first frame without the press after aiming fires the
        // throw.
        if (pressed)
        {
            adjustingDirection = true;
        }
        else if (adjustingDirection)
		{
			ThrowFromArrow();
		}
				
		if (adjustingDirection)
		{
            Vector3 pos = Input.mousePosition;
            Vector3 oriPos = Camera.main.WorldToScreenPoint(arrow.origin);
		    oriPos.z = 0;

		    Vector3 dir = pos - oriPos;
		    dir.z = 0;
		    // Pushes the aim point past the pointer along the drag direction by 0.45 of the
		    // vertical DPI, at least 10 pixels, so a finger does not hide it; a YDPI of 320 adds
		    // 144 pixels.
		    Vector3 aimScreenPoint = oriPos + dir.normalized * (dir.magnitude + Mathf.Max(GGScreenMetrics.instance.YDPI * 0.45f, 10));
            Ray ray =  Camera.main.ScreenPointToRay(aimScreenPoint);
			
			//this pos are on the floor
			float hitDistance;
			if(floor.Raycast(ray,out hitDistance))
			{
				Vector3 hitPoint = ray.GetPoint(hitDistance);
				match.PointArrow(hitPoint);
			}
		}
	}
		
	/// <summary>
	/// Only non-jack balls receive the player's tag, assembled model and colour.
	/// </summary>
	public override BallBase CreateBall (GameObject ballPrefab)
	{
		GameObject ballObject = Instantiate(ballPrefab) as GameObject; 					
		BallBase bb =  ballObject.GetComponent<BallBase>();
		if(!bb.isJack) 
		{
			bb.PlayerTag = PlayerTag;
			bb.AssembleBallWithPlayerSettings();
			bb.SetBallColor(PlayerColor);
		}
		return bb;
	}
	
	
}
