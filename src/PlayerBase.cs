/*
 * Base behaviour for a player in a throwing match. It keeps the ball currently held and derives
 * arrow distance limits from the match's field length. Jack and ball throws go through overridable
 * hooks that end in StartThrow. The distance methods use match, which Init assigns along with the
 * arrow controller and the idle ball position.
 */
using UnityEngine;

public class PlayerBase : MonoBehaviour
{
    public int PlayerTag { get; set; }
    public Color PlayerColor { get; set; }
    public BallBase ball;
    protected MatchController match;
    protected ArrowController arrow;
    protected Vector3 IdleBallPosition;
    public bool inThrow;

    public virtual float minArrowDistanceForBall(BallBase ball)
    {
        // Example: with a field length of 20, a jack's range is 10 to 18, while other balls range
        // from 7 to 30.
        if(ball.isJack)
         return match.fieldLeght * 0.5f;
        return match.fieldLeght * 0.35f;
    }
    public virtual float maxArrowDistanceForBall(BallBase ball)
    {
        if(ball.isJack)
         return match.fieldLeght * 0.9f;
        return match.fieldLeght * 1.5f;
    }
    protected void Init()
    {
        match = MatchController.Instance();
        arrow = ArrowController.Instance();
        // Casts a ray from the bottom-centre of the screen onto the horizontal plane at height 0.5
        // to find where an idle ball rests.
        Plane plane = new Plane(Vector3.up, new Vector3(0, 0.5f, 0));
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, 0, 0));
        float distance;
        plane.Raycast(ray, out distance);
        IdleBallPosition = ray.GetPoint(distance);
    }

    public virtual BallBase CreateBall(GameObject ballPrefab)
    {
        return null;
    }

    protected virtual void StartThrow()
    {}

    protected virtual void DoStartJackThrow(BallBase jack)
    {
        StartThrow();
    }

    protected virtual void DoStartBallThrow(BallBase ball)
    {
        StartThrow();
    }

    public virtual void StartJackThrow(GameObject jackPrefab)
    {
        ball = CreateBall(jackPrefab);
        DoStartJackThrow(ball);
    }

    public virtual void RestartJackThrow(BallBase jack)
    {
        ball = jack;
        DoStartJackThrow(jack);
    }

    public virtual void StartTurn(GameObject ballPrefab)
    {
        ball = CreateBall(ballPrefab);
        DoStartBallThrow(ball);
    }

    public BallBase CreateBallGeneric(GameObject ballPrefab)
    {
        ball = CreateBall(ballPrefab);
        return ball;
    }

    public void DestroyHeldBall()
    {
        // inThrow is cleared only when there is a held ball to destroy.
        if (ball != null)
        {
            Destroy(ball.gameObject);
            inThrow = false;
        }
    }
}
