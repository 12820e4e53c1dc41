// The match scene: what MatchScene.unity holds (camera, arrow, area marker, toolkits, match UI, dialog,
// prefabs of the jack, the ball and the arena, and the "MatchController").
using System.Collections.Generic;
using UnityEngine;
using static SceneParts;

/// <summary>
/// Builds the whole match scene from code. Build makes the camera, arrow, area marker, toolkits,
/// UI, dialog and arena, turns the jack, the ball and the arena into prefabs for the controller,
/// and ends with the network parts.
/// </summary>
public static class MatchScene
{
    /// <summary>
    /// The position is a world position, set after Obj parents the object; the arena root stays at
    /// the origin, so world and local agree. Only trigger boxes get BallOutsideBounds, so the floor
    /// is the one solid box.
    /// </summary>
    static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size, bool trigger)
    {
        GameObject go = Obj(name, parent);
        go.transform.position = position;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        if (trigger) go.AddComponent<BallOutsideBounds>();
        return go;
    }

    /// <summary>
    /// Built with no parent. A null tag leaves the default tag, so only the jack, with tag "Jack",
    /// is tagged. The renderer it adds is the one stored in modelRenderer.
    /// </summary>
    static GameObject Ball(string name, string tag)
    {
        GameObject go = new GameObject(name);
        if (tag != null) go.tag = tag;
        go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>();
        BallBase ball = go.AddComponent<BallBase>();
        ball.modelRenderer = go.AddComponent<Renderer>();
        return go;
    }

    /// <summary>
    /// The BocceLayer object is created without a parent and only serves as the source of the
    /// sprite prefab; the widget itself starts inactive.
    /// </summary>
    static UIBocceBall BocceBall(string name, Transform parent)
    {
        GameObject layer = new GameObject("BocceLayer");
        layer.AddComponent<UISprite>();
        GameObject go = Obj(name, parent);
        go.SetActive(false);
        go.AddComponent<UISprite>();
        UIBocceBall bb = go.AddComponent<UIBocceBall>();
        bb.spritePrefab = Engine.MakePrefab(layer).GetComponent<UISprite>();
        return bb;
    }

    static MatchUI BuildUI()
    {
        GameObject go = new GameObject("MatchUI");
        Transform t = go.transform;
        MatchUI ui = go.AddComponent<MatchUI>();
        // These seven labels stay visible and are not kept in any field; the six on the next line
        // start hidden.
        foreach (string name in new[] { "Player1", "Player2", "Score1", "Score2", "Balls1", "Balls2", "Turn" }) Label(name, t);
        foreach (string name in new[] { "Message", "Timer", "Disconnect", "OpponentMessage", "MyMessage", "RematchStatus" }) Label(name, t).gameObject.SetActive(false);
        // Pause, Resume, Exit and Messages all send their method names to the MatchUI object; the
        // pause menu they open starts hidden.
        ui.pauseButton = Click("Pause", t, go, "OnPause").gameObject;
        ui.pauseMenu = Obj("PauseMenu", t);
        ui.pauseMenu.SetActive(false);
        Click("Resume", ui.pauseMenu.transform, go, "OnResume");
        Click("Exit", ui.pauseMenu.transform, go, "OnExit");
        ui.messagesButton = Click("Messages", t, go, "OnMessages").gameObject;
        ui.waitingForOpponentToStartMessage = Label("WaitingForOpponent", t, "Waiting for the opponent").gameObject;
        ui.waitingForOpponentToStartMessage.SetActive(false);
        ui.bottomBocceBall = BocceBall("BottomBocce", t);
        ui.opponentBocceBall = BocceBall("OpponentBocce", t);

        GameObject done = Obj("GameDone", t);
        done.SetActive(false);
        ui.gameDone = done.AddComponent<MultiplayerGameDone>();
        foreach (string name in new[] { "Winner", "FinalScore", "Coins", "Level", "PlayerLevels", "Mission" }) Label(name, done.transform);
        // Continue is the one button here that targets the end panel itself. Rematch and NoRematch
        // sit under the panel but send to the MatchUI object, and both start hidden.
        Click("Continue", done.transform, done, "OnContinue");
        ui.rematchButton = Click("Rematch", done, go, "OnRematch").gameObject;
        ui.rematchButton.SetActive(false);
        ui.noRematchButton = Click("NoRematch", done, go, "OnNoRematch").gameObject;
        ui.noRematchButton.SetActive(false);
        return ui;
    }

    public static void Build()
    {
        // Looks down the field (toward -z) from behind the throwing spot: the bottom of the screen
        // meets the floor near z = 12, where the ball waits; the line it must be thrown past is z = 7.
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 4, 15);
        cam.transform.rotation = Quaternion.Euler(20, 180, 0);
        cam.AddComponent<Camera>();
        cam.AddComponent<CameraBehaviour>();

        GameObject arrowGo = new GameObject("Arrow");
        ArrowController arrow = arrowGo.AddComponent<ArrowController>();
        arrow.minDistance = 1;
        arrow.maxDistance = 6;
        Obj("ArrowHead", arrowGo.transform).AddComponent<Renderer>().transform.localScale = new Vector3(0.3f, 0.1f, 0.3f);
        Obj("ArrowBody", arrowGo.transform).AddComponent<Renderer>().transform.localScale = new Vector3(0.1f, 0.1f, 1);
        arrow.extensionSprite = Obj("ArrowExtension", arrowGo.transform).AddComponent<UISprite>();
        // The hit slider is built without a parent, with a 200-wide sprite, and its own Slider
        // child is stored in its slider field.
        GameObject hit = new GameObject("HitSlider");
        hit.AddComponent<UISprite>().width = 200;
        arrow.slider = hit.AddComponent<HitSlider>();
        arrow.slider.slider = Obj("Slider", hit.transform);

        GameObject marker = new GameObject("AreaMarker");
        marker.AddComponent<Renderer>();
        marker.AddComponent<AreaMarkerController>();

        new GameObject("UIToolkit-Sprites").AddComponent<UIToolkit>();
        new GameObject("UIToolkit-Sprites2").AddComponent<UIToolkit>();
        MatchUI ui = BuildUI();

        NavigationManager nav = new GameObject("NavigationManager").AddComponent<NavigationManager>();
        // The dialog is the only object this navigation manager lists; it comes from
        // NewMenuScene's builder with no parent.
        nav.objects = new List<GameObject> { NewMenuScene.BuildDialog(null).gameObject };

        // The court: floor 6 wide from z = 20 to z = -15 (top at y = 0); past its sides and end the
        // ball falls into the triggers and drowns.
        GameObject arena = new GameObject("Arena");
        // A centre z of 2.5 and a length of 35 give z -15 to 20; a centre y of -0.5 and a height
        // of 1 put the top at y 0. The side triggers (centre x ±5, width 4) begin at x ±3, the
        // floor's edge, and their length of 45 reaches 5 past each end. The end trigger covers z
        // -19 to -15.
        Box("Floor", arena.transform, new Vector3(0, -0.5f, 2.5f), new Vector3(6, 1, 35), false);
        Box("OutLeft", arena.transform, new Vector3(-5, -1, 2.5f), new Vector3(4, 4, 45), true);
        Box("OutRight", arena.transform, new Vector3(5, -1, 2.5f), new Vector3(4, 4, 45), true);
        Box("OutEnd", arena.transform, new Vector3(0, -1, -17), new Vector3(6, 4, 4), true);

        // Only the player ball gets a BocceAssembler; the jack stays plain.
        GameObject ball = Ball("Ball", null);
        ball.AddComponent<BocceAssembler>();

        GameObject mcGo = new GameObject("MatchController");
        MultiplayerMatchController mc = mcGo.AddComponent<MultiplayerMatchController>();
        mc.fieldLeght = 20;
        // The jack, the ball and the whole arena are turned into prefabs by Engine.MakePrefab and
        // handed to the controller along with the UI.
        mc.jackPrefab = Engine.MakePrefab(Ball("Jack", "Jack"));
        mc.ballPrefab = Engine.MakePrefab(ball);
        mc.defaultArena = Engine.MakePrefab(arena);
        mc.ui = ui;
        mc.myAudio = mcGo.AddComponent<AudioSource>();

        // Must come after BuildUI, because MatchSceneNetwork.Build reads ui.gameDone, which
        // BuildUI sets.
        MatchSceneNetwork.Build(mc, ui);
    }
}
