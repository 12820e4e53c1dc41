/*
 * Plays one side of a match for the computer. StartThrow places the ball, shows a half-transparent
 * arrow in the player's colour and starts DoThrow. DoThrow picks a target from the skill set by
 * SetDifficulty, points the arrow at it, waits thinkTime seconds and throws, and inThrow stays
 * true until that throw is made. CreateBall gives each ball that is not the jack this player's
 * tag, colour and parts from the single-player bocce config.
 */
using System.Collections;
using UnityEngine;

// The computer: aims with its skill's precision, shows the arrow, waits a moment and throws.
public class AIPlayer : PlayerBase
{
    /// <summary>
    /// Must be set through SetDifficulty before a throw, since PickTarget reads it.
    /// </summary>
    public BoccePlayerDefinition.SkillDefinition skill;
    public float thinkTime = 1f;

    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Looks the skill up by the item's name.
    /// </summary>
    public void SetDifficulty(PlayerInventory.Item item)
    {
        SetDifficulty(BoccePlayerDefinition.instance.GetPlayerSkill(item.ToString()));
    }

    public void SetDifficulty(BoccePlayerDefinition.SkillDefinition skill)
    {
        this.skill = skill;
        Debug.Log("AI skill: " + skill.name);
    }

    protected override void StartThrow()
    {
        ball.ResetPositionTo(IdleBallPosition);
        arrow.SetOrigin(ball.transform.position);
        arrow.PointToIdle();
        arrow.Hide(false);
        arrow.HideExtension(true);
        arrow.bocce = null;
        Color col = PlayerColor;
        col.a = 0.5f;
        arrow.SetColor(col);
        inThrow = true;
        StartCoroutine(DoThrow());
    }

    // The jack goes jackDistance (a fraction of its range) down the field; a ball goes at the jack,
    // or at the opponent's closest ball to knock it away. Precision moves the target by an error
    // in x (width) and z (length).
    Vector3 PickTarget()
    {
        Vector3 origin = ball.transform.position;
        float scoreDiff = match.ScoreDifferenceForPlayer(PlayerTag);
        if (ball.isJack) {
            // Mathf.Lerp clamps its fraction to 0..1; with a range of 1 to 6 and a fraction of 0.4
            // the jack goes 3 units down the field, toward -z.
            float d = Mathf.Lerp(minArrowDistanceForBall(ball), maxArrowDistanceForBall(ball), skill.jackDistance.Random());
            return origin - new Vector3(0, 0, d);
        }
        Vector3 target = match.GetJackPosition();
        Vector2 error;
        BallBase closest = match.BallClosestToJack();
        // Aims past the opponent's ball only when that ball is the one closest to the jack and a
        // random draw falls below the skill's preference.
        if (closest != null && closest.PlayerTag != PlayerTag && Random.value < skill.dislodgePreference.Random()) {
            Vector3 at = closest.getBallPosition();
            // The target moves beyond the ball along the throw line: origin (0,0,12), ball at
            // (0,0,4) and an extra 2 give (0,0,2).
            target = at + (at - origin).normalized * skill.dislodgeSpeed.Random();
            error = skill.dislodgePrecision.Random(scoreDiff);
        } else {
            error = skill.precision.Random(scoreDiff);
        }
        // The error's x moves the target sideways and its y along the field.
        return target + new Vector3(error.x, 0, error.y);
    }

    IEnumerator DoThrow()
    {
        Vector3 target = PickTarget();
        arrow.PointTo(arrow.worldPositionToArrowPosition(target, minArrowDistanceForBall(ball), maxArrowDistanceForBall(ball)));
        yield return new WaitForSeconds(thinkTime);
        ball.ThrowBallToPosition(target);
        arrow.Hide(true);
        inThrow = false;
    }

    public override BallBase CreateBall(GameObject ballPrefab)
    {
        BallBase bb = Instantiate(ballPrefab).GetComponent<BallBase>();
        if (!bb.isJack) {
            bb.PlayerTag = PlayerTag;
            SinglePlayerBocceConfig config = SinglePlayerBocceConfig.instance;
            // The opponent bocce index wraps around the configured entries, so index 5 with 3
            // entries uses entry 2.
            foreach (SinglePlayerBocceConfig.BoccePartInfo bpi in config.bocce[MatchController.InitParameters.SinglePlayerOpponentBocce % config.bocce.Count].parts) {
                bb.AssembleBall(bpi.lookIndex, (int)bpi.type);
            }
            bb.SetBallColor(PlayerColor);
        }
        return bb;
    }
}
