/*
 * A Unity ball component that is thrown with a computed speed, slowed each physics step by a
 * sliding-friction force, rolled visually once it has touched something, and reported to the match
 * controller when it stops or drowns. Init, run from Awake, caches the rigidbody, transform, match
 * controller and optional "Marker" child. Throw and remote-update methods switch the rigidbody
 * from kinematic to dynamic inside coroutines before setting velocity. FixedUpdate runs
 * PhysicsUpdate then TrackingUpdate, and the trackingBall flag set by StartTrackingBall gates both
 * the stop notification and collision handling.
 */
using Protocol;
using System.Collections;
using UnityEngine;

public class BallBase : MonoBehaviour
{
	public bool isJack
    {
        get
        {
            return tag == "Jack";
        }
    }

    /// <summary>
    /// Speed at or below which isBallStill reports the ball at rest; minVelocity below is a
    /// separate threshold that PhysicsUpdate clamps to zero.
    /// </summary>
    public float minBallVelocity = 0.01f;
    /// <summary>
    /// Friction coefficient shared by the throw-speed calculation and the per-step braking force,
    /// so the two stay consistent.
    /// </summary>
    public float friction = 0.5f;

	protected Rigidbody myRigidbody;
	protected Transform myTransform;
	public Vector3 startPosition;
    public int PlayerTag { get; set; }
    public Renderer modelRenderer;
    public float minVelocity;
	protected MatchController match;
	public bool trackingBall;
	public bool firstThrow;
	bool hasDrowned;

	private GameObject marker;

	bool hitGround;
		
	void Awake () {
		Init();
	}
	
	public void Init() {
		firstThrow = true;
		match = MatchController.Instance();
		myRigidbody = GetComponent<Rigidbody>();
		myTransform = transform;
		
		Transform markerTrans = transform.Find("Marker");
		if(markerTrans != null) {
			marker = markerTrans.gameObject;
		}
	}
	
	public Vector3 getBallPosition()
	{
		return myTransform.position;
	}

	protected void ThrowBall(Vector3 velocity)
	{
		StartCoroutine(DoThrowBall(velocity));
	}

	public void SetBallColor(Color col) {
        modelRenderer.material.color = col;
	}

	/// <summary>
	/// Waits one frame and then one fixed step so the switch out of kinematic mode has taken effect
	/// before the velocity is assigned.
	/// </summary>
	IEnumerator DoThrowBall(Vector3 velocity) 
	{
		myRigidbody.isKinematic = false;
		myRigidbody.useGravity = true;		
		
		yield return null;
		yield return new WaitForFixedUpdate ();
		
		myRigidbody.velocity = velocity;
		match.BallThrown(this);
		StartTrackingBall();
	}

	public void RemoteBallUpdate(Vector3 position, Vector3 velocity)
	{
		StartCoroutine(DoRemoteBallUpdate(position, velocity));
	}

	private IEnumerator DoRemoteBallUpdate(Vector3 position, Vector3 velocity)
	{
		// The wait is only needed when the body was kinematic; an already dynamic ball is updated
		// in the same frame.
		if (myRigidbody.isKinematic)
		{
			myRigidbody.isKinematic = false;
			myRigidbody.useGravity = true;		
			
			yield return new WaitForFixedUpdate();				
		}

		myTransform.position = position;
		myRigidbody.velocity = velocity;
		StartTrackingBall();
	}

	IEnumerator DoRemoteUpdatePos(BallData ball) 
	{
		if(myRigidbody.isKinematic)	{
			myRigidbody.isKinematic = false;
			myRigidbody.useGravity = true;		
			
			yield return new WaitForFixedUpdate ();				
		}
		
		// Only a ballActive value of 1 keeps the ball active; any other value hides it.
		gameObject.SetActive(ball.ballActive == 1);		
		myTransform.position = ball.ballPosition;
		myRigidbody.velocity = ball.ballVelocity;
	}

	public void RemoteUpdatePos(BallData ball) 
	{
		StartCoroutine(DoRemoteUpdatePos(ball));
	}
	
	/// <summary>
	/// Out of bounds here means having fallen below world height 0.
	/// </summary>
	bool BallThrownOutOfBounds() 
	{
		if(myTransform.position.y < 0) 
		{			
			return true;
		}
		return false;
	}	
	
	void StartTrackingBall() 
	{	
		trackingBall = true;	
		hasDrowned = false;
	}	
	
	/// <summary>
	/// Uses the target's horizontal offset, since the target y is replaced by the ball's y.
	/// Friction decelerates at friction*g, so the stopping distance is v²/(2*friction*g), giving v
	/// = sqrt(2*friction*g*d); for example, friction 0.5, g 9.81 and d 10 give v ≈ 9.9.
	/// </summary>
	public void ThrowBallToPosition(Vector3 position)
	{
		Vector3 pos = position;
		pos.y = myTransform.position.y;

		//Calculate inverse ballistics
		float a = friction;
		float g = Physics.gravity.magnitude;
		Vector3 targetDirection = pos - myTransform.position;
		float targetDistance = targetDirection.magnitude;

		float velocity = Mathf.Sqrt(2 * a * g * targetDistance);
		ThrowBall(targetDirection.normalized * velocity);	
	}

	/// <summary>
	/// Makes the body kinematic so it stays at the given position until thrown.
	/// </summary>
	public void ResetPositionTo(Vector3 position)
	{
		myRigidbody.useGravity = false;
		myRigidbody.isKinematic = true;					
		myTransform.position = position;
	}
	
	void PhysicsUpdate() 
	{
		// Kinematic balls are held in place, and speeds under minVelocity are snapped to zero.
		if(myRigidbody.isKinematic)	
			return;		
		if(myRigidbody.velocity.magnitude < minVelocity) 
		{
			myRigidbody.velocity = Vector3.zero;
			return;
		}	
		
		if(marker != null) 
		{			
			var color = marker.GetComponent<Renderer>().material.color;
		}
		
		//apply drag
        Vector3 vel = myRigidbody.velocity;
		
		float frictionMagnitude = friction * myRigidbody.mass * Physics.gravity.magnitude;
		Vector3 frictionForce = - vel.normalized * frictionMagnitude;
        float velocityMagnitude = vel.magnitude;
        // accel is the speed one fixed step of friction would remove; with friction 0.5, g 9.81
        // and a 0.02 s step it is about 0.098. A ball slower than that is stopped outright instead
        // of being pushed backwards.
        float accel = -frictionForce.magnitude * (Time.fixedDeltaTime / myRigidbody.mass);
        
		if (Mathf.Abs(velocityMagnitude) < Mathf.Abs(accel))
			myRigidbody.velocity = Vector3.zero;
		else
			myRigidbody.AddForce(frictionForce, ForceMode.Force);

		//Rotate the ball
	    float rotation = 360 * (myRigidbody.velocity.magnitude * Time.fixedDeltaTime) / (2 * Mathf.PI * myTransform.localScale.x);
	    // The roll angle is the distance covered this step over the circumference, taking
	    // localScale.x as the diameter, applied about the axis perpendicular to up and velocity.
	    if (hitGround)	    
	    {
	    	myTransform.Rotate(Vector3.Cross(Vector3.up, myRigidbody.velocity).normalized, rotation, Space.World);	
	    }
	    //End rotation
          
    }

	public bool isBallStill()
	{
        return myRigidbody.velocity.magnitude <= minBallVelocity;
    }
	/// <summary>
	/// Clearing trackingBall makes BallStoppedNotify fire once per throw or remote update.
	/// </summary>
	void TrackingUpdate() 
	{
		if(!trackingBall)
			return;
		if (isBallStill())
		{
			trackingBall = false;
            match.BallStoppedNotify();
		}		
	}

    void OnCollisionEnter(Collision col)
    {
		if (!trackingBall)
			return;

		hitGround = true;
    }    
	
	/// <summary>
	/// Friction is applied before the stillness check, so a ball clamped to zero this step is
	/// reported stopped in the same step.
	/// </summary>
	void FixedUpdate () {		
		PhysicsUpdate();
		TrackingUpdate();	
	}
	
	/// <summary>
	/// The jack never sets hasDrowned. Tracking is cleared so a drowned ball does not also report
	/// stopping.
	/// </summary>
	public virtual void BallDrowned() 
	{ 
		if(!isJack)
			hasDrowned = true;		
		
		myRigidbody.velocity = Vector3.zero;
		myRigidbody.isKinematic = true;		
		myRigidbody.useGravity = false;
		gameObject.SetActive(false);
		trackingBall = false;
		match.BallDrownedNotify(this);
	}
	
	/// <summary>
	/// Unlike ResetPositionTo, this leaves the ball dynamic with gravity, at rest at startP.
	/// </summary>
	public void ResetBall(Vector3 startP) 
	{			
		gameObject.SetActive(true);			
		
		myRigidbody.isKinematic = false;		
		myRigidbody.useGravity = true;
			
		transform.position = startP;		
		GetComponent<Rigidbody>().velocity = Vector3.zero;		
	}
    
    public void RethrowBall() 
    {		
        myRigidbody.isKinematic = true;		
        myRigidbody.useGravity = false;		
    }
	
	public void AssembleBallWithPlayerSettings () {
		BocceAssembler ballAssembler = GetComponent<BocceAssembler>();
		BocceModelConfig.instance.CreateBocce(ballAssembler);
		ScaleBocce();
	}
	
	public void AssembleBall ( int lookIndex, int part) {		
		BocceAssembler ballAssembler = GetComponent<BocceAssembler>();

		BocceModelConfig.BoccePart bocce = BocceModelConfig.instance.GetBoccePart(part);
		if(bocce != null) {
			bocce.ApplyLook(ballAssembler, lookIndex);
		}
		ScaleBocce();
	}
	
	void ScaleBocce() {
	}
		
	/// <summary>
	/// A drowned ball is restored kinematic, without gravity and inactive; otherwise it resumes
	/// with the sent velocity.
	/// </summary>
	public void InitWithBallData(BallData data) {		
		GetComponent<Rigidbody>().isKinematic = data.isDrowned;
		GetComponent<Rigidbody>().useGravity = !data.isDrowned;
		gameObject.SetActive(!data.isDrowned);
		transform.position = data.ballPosition;
		GetComponent<Rigidbody>().velocity = data.ballVelocity;
		startPosition = data.startPosition;
	}
	
	public bool HasDrowned() 
	{
		return hasDrowned;
	}
		
}
