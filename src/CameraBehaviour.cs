/*
 * Moves the camera along z to trail a ball, and can return it to its start either instantly or by
 * a tween that begins after a one-second wait and then fires a callback once. Update drives both
 * the following and the MoveFromTo tween every frame.
 */
using UnityEngine;
using System.Collections;

public class CameraBehaviour : MonoBehaviour {
	
	public float smoothTime = 0.3f;
	public float ballStop = -7; // i do not need to follow the ball after he stops
	public float minDistance = 2f;
    MoveFromTo move = new MoveFromTo();

    void Awake() {
        initialPosition = transform.position;
        move.onMoveDone += OnMoveToInitialDone;
    }

    void OnMoveToInitialDone() {
        if (onReturnDone != null) onReturnDone();
        // Cleared so a later tween's completion does not call the same callback again.
        onReturnDone = null;
    }

	private bool moveCam = false;
	private Transform ballTransform;
    private Vector3 initialPosition;
    MoveFromTo.MoveCompleteDelegate onReturnDone = null;

    public static CameraBehaviour Instance() {
		return GameObject.Find("Main Camera").GetComponent<CameraBehaviour>();
	}

	public void FollowBall(BallBase ball) {
		ballTransform = ball.transform;
		moveCam = true;
	}

	public void StopFollowingAndReset() {
		moveCam = false;
		transform.position = initialPosition;
	}

    public void MoveToInitialPosition(MoveFromTo.MoveCompleteDelegate onDone) {
        moveCam = false;
        onReturnDone = onDone;
        StartCoroutine(DelayAndExecute(1, delegate () {
            move.Move(transform,transform.position,initialPosition,30);
        }));

    }

    public IEnumerator DelayAndExecute(float delay, MoveFromTo.MoveCompleteDelegate d) {
        yield return new WaitForSeconds(delay);
        d();
    }

    void moveCamera() {
		if(ballTransform.position.z < ballStop) return;
		// Past ballStop following halts; otherwise the camera stays put until the gap reaches
		// minDistance, then jumps to the ball's z plus minDistance.
		if(Mathf.Abs(ballTransform.position.z - transform.position.z) < minDistance) return;
		/* move along z only */
		transform.position = new Vector3(
			transform.position.x, 
			transform.position.y, 
			ballTransform.position.z + minDistance);
    }

    void moveToOriginal()
    {
        transform.position = Vector3.Slerp(transform.position, initialPosition, Time.deltaTime);
    }

	void Update () {
		if(moveCam) moveCamera();
        move.Update();
	}

    public bool IsMoving() { return moveCam; }
}
