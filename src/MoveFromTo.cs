/*
 * Tweens a transform linearly between two points, advanced only by an owner calling Update each
 * frame, and raises onMoveDone when it arrives.
 */
using UnityEngine;

public class MoveFromTo {

    bool shouldMove = false;
    public Vector3 end { get; private set; }
    public Transform transform;
    Vector3 start;
    float time;
    float timeMult;
    public float minDistance = 0.01f;
    public delegate void MoveCompleteDelegate();
    public event MoveCompleteDelegate onMoveDone;

    public void Update() {
        if (!shouldMove) return;
        time += Time.deltaTime * timeMult;
        transform.position = Vector3.Lerp(start, end, time);
        if (time >= 1) {
            shouldMove = false;
            if (onMoveDone != null) onMoveDone();
        }
    }

    public void Move(Transform transform, Vector3 start, Vector3 end, float speed) {
        this.transform = transform;
        this.start = start;
        this.end = end;
		float distance = (start - end).magnitude;
        if (distance < minDistance)
        {
            transform.position = end;
            shouldMove = false;
            if (onMoveDone != null) onMoveDone();
            return;
        }
        // The move takes distance divided by speed seconds: 15 units at speed 30 take 0.5 s, and
        // Lerp clamps the last step onto the end.
        timeMult = speed / distance;
        shouldMove = true;
        time = 0;
    }
}
