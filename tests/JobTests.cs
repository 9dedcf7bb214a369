/*
 * Checks the jobs through the same Host as the example. Each test gets a new instance of the
 * class, and so a newly built scene. It sets any fields that Start must see, calls Start, drives
 * frames with Play and Click, and asserts on the objects that Host exposes. The scene list, Input,
 * Time, Cursor, SceneManager and the Locales instance are all static, so the assembly attribute
 * below turns off parallel runs, in which two tests would overwrite each other's state. Tests move
 * the player by setting its position directly, and the triggers notice the move on the next frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the example's scene, starts it and drives its frames.
public class JobTests
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so this runs Host's constructor, which
    /// clears the static scene list, once per test.
    /// </summary>
    readonly Host h = new Host();

    /// <summary>
    /// The language is set back to EN because the Locales instance outlives each test, and the
    /// example switches it to ES. One frame after Start lets every component update once before any
    /// assertion.
    /// </summary>
    void Start()
    {
        Locales.GetInstance().SetLang(Locales.Langs.EN);
        h.Start();
        h.Play(1);
    }

    static void Near(float expected, float actual, float tolerance = 0.01f) => Assert.InRange(actual, expected - tolerance, expected + tolerance);

    /// <summary>
    /// Setting position skips CharacterController.Move, so no collision can block the jump. Height
    /// 1 is where the player spawns.
    /// </summary>
    void TeleportPlayer(float z) => h.player.transform.position = new Vector3(0, 1, z);

    // Starts with the player inside the trigger at z, holding Action.
    void HoldActionAt(float z)
    {
        // The door's trigger holds z 10 to 14 and the panel's holds z 18.5 to 21.5, so callers
        // pass 11 or 19.
        Start();
        TeleportPlayer(z);
        h.Play(1, ("Action", 1));
    }

    [Fact]
    public void ScrollZoomsBetweenMinAndMaxAndHidesTheHint()
    {
        Start();
        Assert.True(h.pc.scroll.activeSelf);
        h.Play(2, ("Mouse ScrollWheel", -1));
        // This expects 3, which is minDist 1 plus two frames at wheelSpeed 1. Ten more frames are
        // enough to reach maxDist 6, and then to go back to minDist 1.
        Assert.Equal(3f, h.ch.wheelDist);
        Assert.False(h.pc.scroll.activeSelf);
        h.Play(10, ("Mouse ScrollWheel", -1));
        Assert.Equal(h.ch.maxDist, h.ch.wheelDist);
        h.Play(10, ("Mouse ScrollWheel", 1));
        Assert.Equal(h.ch.minDist, h.ch.wheelDist);
    }

    [Fact]
    public void CameraStopsInFrontOfTheWallElseEasesToTheZoom()
    {
        Start();
        h.Play(4, ("Mouse ScrollWheel", -1));
        // With zoom 5 the camera would reach z -5, but the wall's near face is at z -3.5. The
        // camera is expected 0.2 in front of it, the pointDist that Host set. Once the wall is
        // hidden, 30 frames let it settle at -5.
        Near(-3.3f, h.ch.cam.position.z);
        h.wall.SetActive(false);
        h.Play(30);
        Near(-5f, h.ch.cam.position.z);
    }

    [Fact]
    public void CameraIgnoresThePlayersOwnCollider()
    {
        Start();
        // A pitch of -60 turns forward upward, so the line behind the pivot runs down and back
        // through the player's own box.
        h.ch.transform.localEulerAngles = new Vector3(-60, 0, 0);
        h.Play(2, ("Mouse ScrollWheel", -1));
        h.Play(30);
        Vector3 behind = h.ch.transform.position - h.ch.transform.forward * h.ch.wheelDist;
        Near(0f, Vector3.Distance(behind, h.ch.cam.position));
    }

    [Fact]
    public void MinDistSwitchesToFirstPersonAndThirdPersonEasesItBack()
    {
        Start();
        Assert.True(h.pc.fpCamera.gameObject.activeSelf);
        Assert.False(h.pc.mainCamera.gameObject.activeSelf);
        h.Play(1, ("Mouse Y", 10));
        // With the stub's YSensitivity of 2, Mouse Y 10 gives a pitch of -20, which reads back as
        // 340 in [0, 360).
        Assert.Equal(340f, h.pc.fpCamera.transform.localRotation.eulerAngles.x, 2);
        h.Play(1, ("Mouse ScrollWheel", -1));
        Assert.False(h.pc.fpCamera.gameObject.activeSelf);
        Assert.True(h.pc.mainCamera.gameObject.activeSelf);
        h.Play(200);
        // The quaternion's x part near 0 means the first-person camera's tilt has returned to
        // level.
        Near(0f, h.pc.fpCamera.transform.localRotation.x, 0.001f);
    }

    [Theory]
    [InlineData("Vertical", 1f, null, 0f, 5f)]
    [InlineData("Vertical", -1f, null, 0f, -2f)]
    [InlineData("Vertical", 1f, "Fire3", 0f, 10f)]
    [InlineData("Horizontal", 1f, "Fire3", 2f, 0f)]
    public void WalkingMovesHalfASecondAtItsSpeed(string axis, float value, string button, float x, float z)
    {
        Start();
        List<(string, float)> input = new List<(string, float)> { (axis, value) };
        if (button != null) input.Add((button, 1));
        // 25 frames are 0.5 s. The expected distances mean 10 per second forward, 4 back, 20
        // running forward and 4 sideways even with Fire3 held.
        h.Play(25, input.ToArray());
        Near(x, h.player.transform.position.x, 0.05f);
        Near(z, h.player.transform.position.z, 0.05f);
        // y stays exactly 1 because the stub undoes every step down: any downward step makes the
        // player's box overlap the floor it only touched before.
        Assert.Equal(1f, h.player.transform.position.y);
    }

    [Fact]
    public void GravityPullsWithoutAFloor()
    {
        Start();
        h.floor.SetActive(false);
        // 50 frames of 0.02 s are one second without a floor.
        h.Play(50);
        Near(1 - 9.81f, h.player.transform.position.y, 0.05f);
    }

    [Fact]
    public void MouseTurnsAndTiltsAndActionFreesTheCursor()
    {
        Start();
        h.Play(1, ("Mouse X", 10), ("Mouse Y", -5));
        // The stub's sensitivity is 2, so Mouse X 10 turns 20 degrees and Mouse Y -5 tilts 10.
        Assert.Equal(20f, h.player.transform.localEulerAngles.y, 2);
        Assert.Equal(10f, h.pc.fpCamera.transform.localEulerAngles.x, 2);
        h.pc.AddActions("LOOK", () => { });
        h.Play(2, ("Action", 1));
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
        // These frames have no input, so Action is released.
        h.Play(2);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
    }

    [Fact]
    public void ActionBarFillsInOrderShowsWhileHeldAndEmpties()
    {
        Start();
        h.Play(1, ("Action", 1));
        Assert.False(h.pc.actionBar.activeSelf);
        int clicks = 0;
        h.pc.AddActions("OPEN_DOOR", () => clicks++);
        h.pc.AddActions("KEY", () => clicks += 10, false);
        // OPEN_DOOR is translated, while KEY has no entry and stays as its key. The false argument
        // leaves the second button disabled.
        Assert.Equal("Open, KEY", h.Labels());
        Assert.False(h.pc.actionButtons[1].interactable);
        h.Play(1);
        Assert.True(h.pc.pressE.activeSelf);
        h.Play(1, ("Action", 1));
        Assert.True(h.pc.actionBar.activeSelf);
        Assert.False(h.pc.pressE.activeSelf);
        h.Click(0);
        h.Click(1);
        // Only slot 0 counted, because Host.Click skips a button that is not interactable.
        Assert.Equal(1, clicks);
        h.pc.RemoveAction("KEY");
        h.Play(1);
        Assert.True(h.pc.pressE.activeSelf);
        h.pc.RemoveActions();
        Assert.Equal("", h.Labels());
        Assert.False(h.pc.hasActions);
        h.Click(0);
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void GlitchFollowsTheCurveBeyondTheRangeAndStartResetsIt()
    {
        // Both values are set before Start, so the next assertions show that Start reset the
        // intensity and read the new curve.
        h.pc.ppp.chromaticAberration.settings.intensity = 7;
        h.pc.aberrationNoiseCurve = AnimationCurve.Linear(0, 0, 1, 0);
        Start();
        Assert.Equal(0f, h.pc.ppp.chromaticAberration.settings.intensity);
        Assert.Equal(0f, h.pc.ppp.grain.settings.intensity);
        // 20 from the origin at the player's height of 1, so the curve gets 0.5 and the noise its bounds.
        TeleportPlayer(MathF.Sqrt(399));
        h.Play(1);
        Near(5f, h.pc.ppp.chromaticAberration.settings.intensity, 0.05f);
        Assert.InRange(h.pc.ppp.grain.settings.intensity, 0.4f, 0.6f);
        Assert.InRange(h.pc.ppp.colorGrading.settings.basic.contrast, 1.4f, 1.6f);
        TeleportPlayer(5);
        // Back within range, the intensity keeps the 5 it had.
        h.Play(1);
        Near(5f, h.pc.ppp.chromaticAberration.settings.intensity, 0.05f);
    }

    [Fact]
    public void DoorOffersOpenThenCloseAndLeavingClearsTheBar()
    {
        HoldActionAt(11);
        Assert.Equal("Open", h.Labels());
        h.Click(0);
        // 60 frames, 1.2 s, with the door expected at its finalPos x of 1.5 by the end.
        h.Play(60, ("Action", 1));
        Near(1.5f, h.door.transform.position.x);
        Assert.Equal("Close", h.Labels());
        h.Click(0);
        h.Play(60);
        Near(0f, h.door.transform.position.x);
        TeleportPlayer(5);
        h.Play(1);
        Assert.Equal("", h.Labels());
    }

    [Fact]
    public void LockedDoorStaysShutUntilUnlocked()
    {
        h.doorScript.canLock = h.doorScript.canUnlock = true;
        h.doorScript.labelLock = "LOCK";
        h.doorScript.labelUnlock = "UNLOCK";
        HoldActionAt(11);
        // The labels are in the order Open, UNLOCK, LOCK, so slot 2 locks and slot 1 unlocks.
        Assert.Equal("Open, UNLOCK, LOCK", h.Labels());
        h.Click(2);
        h.Click(0);
        h.Play(30, ("Action", 1));
        Assert.False(h.doorScript.state);
        Assert.Equal(0f, h.door.transform.position.x);
        h.Click(1);
        h.Click(0);
        Assert.True(h.doorScript.state);
    }

    [Fact]
    public void AutoCloseShutsTheDoorAndRotateTurnsIt()
    {
        h.doorScript.autoClose = 1;
        h.doorScript.rotate = h.doorScript.setStartRot = true;
        h.doorScript.finalRot = new Vector3(0, -90, 0);
        HoldActionAt(11);
        h.Click(0);
        h.Play(40);
        Assert.True(h.doorScript.state);
        // A yaw of -90 reads back as 270, because localEulerAngles gives angles in [0, 360).
        Assert.InRange(h.door.transform.localEulerAngles.y, 270f, 280f);
        h.Play(15);
        Assert.False(h.doorScript.state);
    }

    [Fact]
    public void ElevatorTakesTheCarToTheChosenFloorAndOpensTheDoors()
    {
        HoldActionAt(19);
        Assert.Equal("1, 2, 3", h.Labels());
        h.Click(2);
        h.Play(50);
        // 50 frames are 1 s, so at elevatorSpeed 2 the car should be 2 up and all doors still
        // shut.
        Near(2f, h.elevator.elevator.transform.localPosition.y);
        Assert.False(h.elevator.doorsOpen);
        Near(h.elevator.d1ClosedPos.x, h.elevator.door1.transform.localPosition.x);
        Near(h.elevator.floors[0].closedPos.y, h.elevator.floors[0].door.transform.localPosition.y);
        h.Play(200);
        Assert.Equal(2, h.elevator.floor);
        // Floor index 2 is the third floor, whose position Host set at 4 × 2 = 8.
        Near(8f, h.elevator.elevator.transform.localPosition.y);
        Near(h.elevator.d2OpenPos.x, h.elevator.door2.transform.localPosition.x);
        Near(h.elevator.floors[2].openPos.y, h.elevator.floors[2].door.transform.localPosition.y);
        TeleportPlayer(5);
        h.Play(1);
        Assert.Equal("", h.Labels());
    }

    [Fact]
    public void AskingForTheCurrentFloorDoesNothing()
    {
        HoldActionAt(19);
        // Slot 0 asks for floor index 0, where the car already stands.
        h.Click(0);
        Assert.True(h.elevator.doorsOpen);
        h.Play(5);
        Assert.Equal(0, h.elevator.lastFloor);
        Assert.Equal(0f, h.elevator.elevator.transform.localPosition.y);
    }

    [Fact]
    public void LocalesTranslateByLanguageAndFallBackToTheKey()
    {
        Locales locales = Locales.GetInstance();
        locales.SetLang(Locales.Langs.ES);
        Assert.Equal("Abrir", locales.Translate("OPEN_DOOR"));
        Assert.Equal("Cerrar", locales.Translate("CLOSE_DOOR"));
        Assert.Equal("MISSING", locales.Translate("MISSING"));
        locales.SetLang(Locales.Langs.EN);
        Assert.Equal("Close", locales.Translate("CLOSE_DOOR"));
    }

    [Fact]
    public void MovieLoadsSceneOneOnItsLastFrame()
    {
        // SceneManager is static, so a value left by an earlier run is cleared first.
        SceneManager.loadedScene = -1;
        h.video.frameCount = 10;
        Start();
        // The VideoPlayer is added before MovieController on the same object, so it advances first
        // in each update. Start's frame plus these 7 leave it on frame 8, and the next update
        // reaches 9, the last of 10.
        h.Play(7);
        Assert.Equal(-1, SceneManager.loadedScene);
        h.Play(1);
        Assert.Equal(1, SceneManager.loadedScene);
    }

    [Fact]
    public void TrafficDrivesItsWaypointsInTurnAndStartsOver()
    {
        Start();
        Assert.Equal(0, h.traffic.index);
        // At speed 8 the agent covers 0.16 per frame, so each 10-long leg takes about 63 frames.
        // After 81 frames it has reached only the first waypoint.
        h.Play(80);
        Assert.Equal(1, h.traffic.index);
        // After about 190 frames all three 10-long legs are done. The car is then on its √200 ≈
        // 14.1 long way back to the first waypoint, so index is 0 again.
        h.Play(150);
        Assert.Equal(0, h.traffic.index);
    }

    [Fact]
    public void TrafficDrawsRandomWaypointsAndPriority()
    {
        GameObject container = Host.Make("Waypoints", new Vector3(50, 0, 0));
        Host.Make("A", new Vector3(0, 0, 5), container);
        // GetComponentsInChildren also returns the container's own Transform, so the candidates
        // are the container, A and B.
        Host.Make("B", new Vector3(5, 0, 5), container);
        h.traffic.waypointsContainer = container;
        h.traffic.grabRandomWaypoints = h.traffic.RandomPriority = true;
        // -1 lies outside 0 to 99, so the range check below shows a new priority was drawn.
        h.traffic.GetComponent<NavMeshAgent>().avoidancePriority = -1;
        Start();
        Assert.Equal(3, h.traffic.waypoints.Count);
        Assert.All(h.traffic.waypoints, w => Assert.Contains(w, container.GetComponentsInChildren<Transform>()));
        Assert.InRange(h.traffic.GetComponent<NavMeshAgent>().avoidancePriority, 0, 99);
    }
}
