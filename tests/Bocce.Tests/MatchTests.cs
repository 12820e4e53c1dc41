/*
 * Checks match rules in two ways. Host tests run MatchScene as its own process, feed press,
 * release and frames lines that aim throws at fixed screen points, and search the printed labels
 * and ball lines. In-process tests load the scene through Scene, lay balls by hand with Place and
 * Frame, then call the controller's scoring and turn methods, reaching private ones through
 * reflection. Each starts with World.Fresh because the engine and the match parameters are static
 * state shared across tests.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MatchTests
{
    // Typed throws for the host's MatchScene: a jack to mid-field, a ball onto the jack, a long ball.
    const string Jack = "press 512 200;release;frames 300;", Good = "press 512 155;release;frames 300;", Long = "press 512 233;release;frames 300;";

    /// <summary>
    /// Nine throws: the jack, one ball onto it by the jack thrower's side, four long balls by the
    /// other side, which keeps throwing while it does not hold the nearest ball, then the first
    /// side's last three onto the jack, and finally 200 more frames.
    /// </summary>
    static string Frame() { return Jack + Good + Long + Long + Long + Long + Good + Good + Good + "frames 200;"; }

    [Fact]
    public void PassAndPlayTwoPeopleThrowUntilTheTargetAndContinueLeaves()
    {
        // The jack thrower's side lands on the jack, the other side long: 4 points a frame, 10 at the third.
        string output = HostRun.Run("MatchScene", "frames 120;" + Frame() + "screen;" + Frame() + Frame() + "screen;click Continue;screen");
        Assert.Contains("label: Score2 = 4", output);
        Assert.Contains("label: Winner = Player2 wins!", output);
        Assert.Contains("label: FinalScore = 0 : 10", output);
        Assert.Contains("scene: MenuScene", output);
    }

    [Fact]
    public void AThrowReleasedShortOfTheLineIsRefusedAndAimedAgain()
    {
        // Pressing at 1000, 20 and releasing falls short of the line, so the jack line printed
        // after it must match the first, and only the real jack throw moves it.
        string output = HostRun.Run("MatchScene", "frames 120;screen;press 1000 20;release;frames 100;screen;" + Jack + "screen");
        MatchCollection jack = Regex.Matches(output, @"ball: Jack tag=0 \(.*\)");
        Assert.Equal(3, jack.Count);
        Assert.Equal(jack[0].Value, jack[1].Value);
        Assert.NotEqual(jack[1].Value, jack[2].Value);
    }

    [Fact]
    public void AJackThatLeavesTheFieldIsThrownAgainByTheOtherPlayer()
    {
        // Aiming at 800, 150 sends the jack off the field; its printed position afterwards equals
        // the first, as it is put back for the other player's rethrow.
        string output = HostRun.Run("MatchScene", "frames 120;screen;press 800 150;release;frames 300;screen");
        MatchCollection jack = Regex.Matches(output, @"ball: Jack tag=0 \(.*\)");
        Assert.Contains("label: Turn = Player2 throws", output);
        Assert.Contains("label: Turn = Player1 throws", output);
        Assert.Equal(jack[0].Value, jack[1].Value);
    }

    [Fact]
    public void ArcadeComputerThrowsForItselfAndTheWinnerIsRewarded()
    {
        World.Fresh();
        var p = new MatchController.MatchParameters { gameMode = MatchController.GameMode.GameModeArcade };
        p.aiSkill = BoccePlayerDefinition.instance.GetPlayerSkill("Noob");
        p.aiSkill.precision.precision = new Vector2(30, 0); // every computer ball leaves the field
        p.aiSkill.dislodgePrecision = p.aiSkill.precision;
        MatchController.InitParameters = p;
        Engine.LoadScene("MatchScene");
        Engine.Frame();
        MatchController mc = MatchController.Instance();
        GameObject done = Engine.FindAny("GameDone");
        int aiThrows = 0;
        // Capped at 20000 frames so a stuck match still ends the loop; each human turn is pressed
        // for one frame at the Jack throw point, then released.
        for (int i = 0; i < 20000 && !done.activeSelf; i++) {
            if (mc.player2.inThrow) aiThrows++;
            if (mc.player1.inThrow) {
                Input.SetMouse(new Vector3(512, 200, 0), true);
                Engine.Frame();
                Input.SetMouse(new Vector3(512, 200, 0), false);
            }
            Engine.Frame();
        }
        Assert.True(done.activeSelf);
        Assert.True(aiThrows > 0);
        // Every computer ball leaves the field, so the human side takes all points and the
        // difference reaches the target of 10.
        Assert.Equal(10, mc.ScoreDifferenceForPlayer(0));
        // Reloads the player settings from the data folder, so the reward checks below read saved
        // values.
        World.ResetStatics();
        Assert.Equal(100, GGPlayerSettings.instance.Model.coins); // the reward, doubled for the first arcade game
        Assert.Equal(3f, GGPlayerSettings.instance.Model.gamesWon);
    }

    static MatchController Scene()
    {
        World.Fresh();
        Engine.LoadScene("MatchScene");
        Engine.Frames(2);
        return MatchController.Instance();
    }

    static BallBase Place(MatchController mc, PlayerBase player, float z)
    {
        // A null player makes the jack from its prefab; otherwise the ball comes from that player,
        // so it counts for that side.
        BallBase ball = player == null ? UnityEngine.Object.Instantiate(mc.jackPrefab).GetComponent<BallBase>() : player.CreateBallGeneric(mc.ballPrefab);
        // Balls sit at x 0, so with the jack at z 0 a ball's distance from it is the size of z.
        ball.ResetPositionTo(new Vector3(0, 0.5f, z));
        // BallThrown registers the ball with the controller as if it had been thrown, which
        // scoring and turn order then see.
        mc.BallThrown(ball);
        return ball;
    }

    static void Frame(MatchController mc, float[] side0, float[] side1)
    {
        Place(mc, null, 0);
        // The jack comes first, then the two sides alternate up to four balls each; shorter arrays
        // just place fewer.
        for (int i = 0; i < 4; i++) {
            if (i < side0.Length) Place(mc, mc.player1, side0[i]);
            if (i < side1.Length) Place(mc, mc.player2, side1[i]);
        }
    }

    [Fact]
    public void ResumingTheAppKeepsTheMatchAndPausingLeavesIt()
    {
        MatchController mc = Scene();
        MethodInfo pause = typeof(MultiplayerMatchController).GetMethod("OnApplicationPause", BindingFlags.NonPublic | BindingFlags.Instance);
        // false is a resume and keeps the match; true is a pause and returns to the menu after the
        // frames.
        pause.Invoke(mc, new object[] { false });
        Engine.Frames(2);
        Assert.Equal("MatchScene", Application.loadedLevelName);
        pause.Invoke(mc, new object[] { true });
        Engine.Frames(2);
        Assert.Equal("MenuScene", Application.loadedLevelName);
    }

    [Fact]
    public void AFrameScoresTheBallsNearerThanTheOpponentsBest()
    {
        MatchController mc = Scene();
        // Side 1's best is 2 from the jack; side 0's -1 and 1.5 are nearer than that while -3 and
        // 5 are not, so side 0 scores 2.
        Frame(mc, new[] { -1f, 1.5f, -3f, 5f }, new[] { 2f, -4f, 6f, 7f });
        mc.UpdateScores();
        Assert.Equal(2, mc.ScoreDifferenceForPlayer(0));
        mc.ShowScores(true);
        Assert.Equal("2", Engine.FindAny("Score1").GetComponent<UILabel>().text);
    }

    [Fact]
    public void TheSideNotHoldingTheClosestBallThrowsNextUntilItsBallsAreUsed()
    {
        MatchController mc = Scene();
        MethodInfo next = typeof(MatchController).GetMethod("NextPlayerTag", BindingFlags.NonPublic | BindingFlags.Instance);
        Frame(mc, new[] { -1f }, new[] { 2f, 3f });
        // Side 0 holds the nearest ball at -1, so side 1 throws; once its third and fourth balls
        // are placed it has none left and side 0 takes over.
        Assert.Equal(1, next.Invoke(mc, null));
        Place(mc, mc.player2, 4);
        Place(mc, mc.player2, 5);
        Assert.Equal(0, next.Invoke(mc, null));
    }

    [Fact]
    public void TheScoreIsCappedAtTheTarget()
    {
        MatchController mc = Scene();
        // Scores start at 8 to 0; all four side-0 balls lie within 1.5 and beat side 1's best at
        // 5, so 8 + 4 = 12 is held at the target of 10.
        typeof(MatchController).GetField("playerScores", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(mc, new[] { 8, 0 });
        Frame(mc, new[] { -1f, 1f, -1.5f, 1.5f }, new[] { 5f, 6f, 7f, 8f });
        mc.UpdateScores();
        Assert.Equal(10, mc.ScoreDifferenceForPlayer(0));
        Assert.True(mc.isGameWon());
    }

    [Fact]
    public void ADrownedJackWithBallsInPlayPutsThemBackAndLosesTheRollingBall()
    {
        MatchController mc = Scene();
        BallBase jack = Place(mc, null, 0);
        BallBase first = Place(mc, mc.player1, -1);
        MatchController.InitParameters.activePlayerTag = 1;
        BallBase rolling = Place(mc, mc.player2, 3);
        // Both are moved off their placed spots; the checks show the drowned jack returns to z 0,
        // the ball already in play to z -1, the active player's last ball is taken out and the
        // turn stays with tag 1.
        jack.transform.position = new Vector3(4, 0.5f, -2);
        first.transform.position = new Vector3(0, 0.5f, -2);
        jack.BallDrowned();
        Assert.Equal(new Vector3(0, 0.5f, 0), jack.transform.position);
        Assert.True(jack.gameObject.activeSelf);
        Assert.Equal(new Vector3(0, 0.5f, -1), first.transform.position);
        Assert.False(rolling.gameObject.activeSelf);
        Assert.Equal(1, MatchController.InitParameters.activePlayerTag);
    }
}
