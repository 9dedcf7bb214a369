// Plays Unity's part for one scene: builds it in code, starts its components and drives its frames
// with the input that a player would give, printing what the jobs computed after each step.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityStandardAssets.Characters.FirstPerson;

// A fresh Host rebuilds the scene. Start and one frame then run before the first report.
Host h = new Host();
h.Start();
h.Play(1);
h.Report("Start");
// Four frames with the wheel pulled back, then four pushed forward.
h.Play(4, ("Mouse ScrollWheel", -1));
h.Report("Scroll out");
h.Play(4, ("Mouse ScrollWheel", 1));
h.Report("Scroll in");
// 25 frames of 0.02 s are half a second of holding Vertical forward.
h.Play(25, ("Vertical", 1));
h.Report("Walk");
h.Play(5, ("Vertical", 1), ("Fire3", 1));
h.Report("Run");
h.Play(1, ("Mouse X", 10), ("Mouse Y", 5));
h.Report("Mouse");
// Opposite mouse values for one frame reverse the input of the step before.
h.Play(1, ("Mouse X", -10), ("Mouse Y", -5));
// 20 more frames forward, toward the door's trigger, which holds z 10 to 14.
h.Play(20, ("Vertical", 1));
h.Report("Door trigger");
// Action is held for one frame before the click. The click itself falls between frames, outside
// any Play.
h.Play(1, ("Action", 1));
h.Click(0);
// Action stays held for 30 frames, 0.6 s, after the click.
h.Play(30, ("Action", 1));
h.Report("Open");
h.Click(0);
h.Play(30, ("Action", 1));
h.Report("Close");
// Two empty frames release Action, since Play drops every value it was not given.
h.Play(2);
h.Report("Release Action");
// 40 frames onward, toward the floor panel's trigger at z 18.5 to 21.5.
h.Play(40, ("Vertical", 1));
h.Report("Panel");
h.Play(1, ("Action", 1));
// Slot 2 holds the third label, "3" in the panel's list.
h.Click(2);
// 100 frames, then 150, are 2 s and 3 s. 165 updates ran before these, and the intro video
// advances once per update, so it reaches its last frame, 249, during the first stretch.
h.Play(100);
h.Report("Floor 3, on the way");
h.Play(150);
h.Report("Floor 3");
// Locales is reached through GetInstance, so the switch holds for every caller. The tests set EN
// back in their own Start.
Locales.GetInstance().SetLang(Locales.Langs.ES);
// 75 frames, 1.5 s, holding Vertical backward.
h.Play(75, ("Vertical", -1));
h.Report("Spanish, back at the door");

public class Host
{
    /// <summary>
    /// Public so that the tests can move, hide and inspect these objects directly.
    /// </summary>
    public readonly GameObject player, wall, floor, door;
    public readonly PlayerController pc;
    public readonly CameraHit ch;
    public readonly Interactible doorScript;
    public readonly Elevator elevator;
    public readonly TrafficAgent traffic;
    public readonly VideoPlayer video;

    /// <summary>
    /// Triggers that currently hold the player's position. Each crossing then sends one
    /// OnTriggerEnter or one OnTriggerExit, not one every frame.
    /// </summary>
    readonly HashSet<Collider> entered = new HashSet<Collider>();

    public Host()
    {
        // GameObject.all is static and every GameObject adds itself to it. Without this, each new
        // Host would also drive the scene of the one before.
        GameObject.all.Clear();
        // The floor's top is at y 0. The player's box, 2 high around y 1, has its bottom there
        // too. The stub's Intersects takes touching as no overlap, so the player slides along the
        // floor, but any step down is refused.
        floor = Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200), false);
        // The wall spans z -4.5 to -3.5, behind the player, who starts at z 0.
        wall = Box("Wall", new Vector3(0, 2, -4), new Vector3(10, 4, 1), false);

        player = Box("Player", new Vector3(0, 1, 0), new Vector3(1, 2, 1), false, true);
        // The pivot sits 1.5 above the player, at world height 2.5. Both cameras are its children,
        // so they follow the player's moves and turns.
        GameObject pivot = Make("Camera Pivot", new Vector3(0, 1.5f, 0), player);
        GameObject mainCamera = Make("Main Camera", Vector3.zero, pivot);
        // The stub's Camera.main finds only an active object with this tag and a Camera component,
        // which is added below.
        mainCamera.tag = "MainCamera";
        GameObject fpCamera = Make("First Person Camera", Vector3.zero, pivot);
        ch = pivot.AddComponent<CameraHit>();
        ch.minDist = 1;
        ch.maxDist = 6;
        ch.pointDist = 0.2f;
        ch.camSpeed = 0.5f;
        ch.wheelSpeed = 1;
        ch.cam = mainCamera.transform;
        ch.playerGo = player;

        pc = player.AddComponent<PlayerController>();
        pc.ch = ch;
        pc.mainCamera = mainCamera.AddComponent<Camera>();
        pc.fpCamera = fpCamera.AddComponent<Camera>();
        pc.lookSpeed = 5;
        pc.electronicRange = 15;
        pc.electronicMaxRange = 10;
        // One linear curve object is shared by three fields. It maps 0 to 0 and 1 to 1 and stays
        // flat outside that range. Giving one field a new curve, as a test does, leaves the other
        // two as they were.
        pc.electronicRangeCurve = pc.aberrationNoiseCurve = pc.colorNoiseCurve = AnimationCurve.Linear(0, 0, 1, 1);
        pc.m_MouseLook = new MouseLook();
        pc.ppp = new PostProcessingProfile();
        pc.actionBar = Make("Action Bar", Vector3.zero);
        // While the bar is hidden, Send skips its slots and Click ignores them.
        pc.actionBar.SetActive(false);
        pc.actionButtons = new List<Button>();
        pc.actionTexts = new List<Text>();
        // Each slot is one object carrying both a Button and a Text, so Click's slot must stay
        // below 4.
        for (int i = 0; i < 4; i++)
        {
            GameObject slot = Make("Action " + i, Vector3.zero, pc.actionBar);
            pc.actionButtons.Add(slot.AddComponent<Button>());
            pc.actionTexts.Add(slot.AddComponent<Text>());
        }
        pc.pressE = Make("Press E", Vector3.zero);
        pc.scroll = Make("Scroll Hint", Vector3.zero);

        // A trigger centred at z 12 and 4 deep. It holds the player's position from z 10 to 14,
        // within x -4 to 4 and y -1 to 3.
        door = Box("Door", new Vector3(0, 1, 12), new Vector3(8, 4, 4), true);
        doorScript = door.AddComponent<Interactible>();
        doorScript.translate = doorScript.setStartPos = doorScript.canOpen = doorScript.canClose = true;
        doorScript.finalPos = new Vector3(1.5f, 1, 12);

        GameObject shaft = Make("Elevator", new Vector3(-6, 0, 24));
        elevator = shaft.AddComponent<Elevator>();
        elevator.elevator = Make("Car", Vector3.zero, shaft);
        elevator.door1 = Make("Car Door 1", new Vector3(-0.5f, 0, -1), elevator.elevator);
        elevator.door2 = Make("Car Door 2", new Vector3(0.5f, 0, -1), elevator.elevator);
        // The closed positions are read from the doors just placed, so the car starts with both
        // doors closed.
        elevator.d1ClosedPos = elevator.door1.transform.localPosition;
        elevator.d2ClosedPos = elevator.door2.transform.localPosition;
        elevator.d1OpenPos = new Vector3(-1.5f, 0, -1);
        elevator.d2OpenPos = new Vector3(1.5f, 0, -1);
        elevator.doorSpeed = 0.2f;
        elevator.elevatorSpeed = 2;
        elevator.safeDist = 0.01f;
        elevator.floors = new List<ElevatorFloor>();
        // Floors sit at shaft heights 0, 4 and 8, at index 0 to 2, numbered 1 to 3. Each landing
        // door starts in its doorway and has an open position 3 higher.
        for (int i = 0; i < 3; i++)
        {
            Vector3 doorway = new Vector3(0, 4 * i, -1.2f);
            elevator.floors.Add(new ElevatorFloor { number = i + 1, door = Make("Floor Door " + (i + 1), doorway, shaft), closedPos = doorway, openPos = doorway + new Vector3(0, 3, 0), position = new Vector3(0, 4 * i, 0) });
        }
        // A trigger over z 18.5 to 21.5 and x -1.5 to 1.5 at the player's height.
        FloorButton panel = Box("Floor Panel", new Vector3(0, 1, 20), new Vector3(3, 4, 3), true).AddComponent<FloorButton>();
        panel.el = elevator;
        panel.floors = new List<string> { "1", "2", "3" };

        traffic = Make("Traffic Car", new Vector3(30, 0, 0)).AddComponent<TrafficAgent>();
        // Host adds no NavMeshAgent itself. This line relies on AddComponent having added one as a
        // component that TrafficAgent requires.
        traffic.GetComponent<NavMeshAgent>().speed = 8;
        // The first two legs are 10 long. At speed 8 the stub agent covers 0.16 per frame, about
        // 63 frames a leg.
        traffic.waypoints = new List<Transform> { Make("Waypoint 1", new Vector3(30, 0, 10)).transform, Make("Waypoint 2", new Vector3(40, 0, 10)).transform, Make("Waypoint 3", new Vector3(40, 0, 0)).transform };

        GameObject intro = Make("Intro Movie", Vector3.zero);
        video = intro.AddComponent<VideoPlayer>();
        // The stub video advances one frame per update, so it stands on its last frame, 249, after
        // 249 updates.
        video.frameCount = 250;
        intro.AddComponent<MovieController>().vp = video;
    }

    public static GameObject Make(string name, Vector3 localPosition, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        // A null parent leaves the object at the root, where localPosition is also its world
        // position.
        go.transform.parent = parent?.transform;
        go.transform.localPosition = localPosition;
        return go;
    }

    static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger, bool character = false)
    {
        GameObject go = Make(name, position);
        // The player gets a CharacterController so that Move can push it, while every other object
        // gets a plain box. Both are Colliders, so size and isTrigger apply to either.
        Collider box = character ? go.AddComponent<CharacterController>() : go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return go;
    }

    /// <summary>
    /// Sent once, only to objects active at that moment. An object shown later never gets Start
    /// from Host.
    /// </summary>
    public void Start() => Send("Start");

    // Holds the given axes and buttons, and nothing else, for that many frames of 0.02 s: a physics
    // step with its triggers, then Update and LateUpdate.
    public void Play(int frames, params (string name, float value)[] input)
    {
        Input.values.Clear();
        foreach ((string name, float value) in input) Input.values[name] = value;
        // FixedUpdate and Update both see the same 0.02 s.
        Time.deltaTime = 0.02f;
        for (int i = 0; i < frames; i++)
        {
            Send("FixedUpdate");
            // A copy of the list is walked, because handlers may create objects, and creating one
            // adds it to the list.
            foreach (GameObject go in GameObject.all.ToArray())
            {
                // Only an object's first Collider counts, and only if it is a trigger. The
                // player's own collider is solid, so it is skipped.
                Collider trigger = go.GetComponent<Collider>();
                if (trigger == null || !trigger.isTrigger) continue;
                // Only the player's centre point is tested, not its box. A trigger on a hidden
                // object counts as left, so hiding it sends OnTriggerExit.
                bool inside = go.activeInHierarchy && trigger.bounds.Contains(player.transform.position);
                if (inside == entered.Contains(trigger)) continue;
                if (inside) entered.Add(trigger);
                else entered.Remove(trigger);
                go.SendMessage(inside ? "OnTriggerEnter" : "OnTriggerExit", player.GetComponent<Collider>());
            }
            // Update runs after the triggers of the same frame, so it already sees any enter or
            // exit.
            Send("Update");
            Send("LateUpdate");
        }
    }

    static void Send(string message)
    {
        // Objects hidden themselves, or under a hidden parent, get nothing.
        foreach (GameObject go in GameObject.all.ToArray())
            if (go.activeInHierarchy) go.SendMessage(message);
    }

    // A click on a slot of the action bar, which only a shown bar and an enabled button take.
    public void Click(int slot)
    {
        if (pc.actionBar.activeInHierarchy && pc.actionButtons[slot].interactable) pc.actionButtons[slot].onClick.Invoke();
    }

    /// <summary>
    /// Empty texts, the unused slots, drop out, so an empty bar gives an empty string.
    /// </summary>
    public string Labels() => string.Join(", ", pc.actionTexts.Select(t => t.text).Where(t => t != ""));

    public void Report(string step)
    {
        Console.WriteLine($"{step}:");
        // The distance is measured to the pivot, the object that carries CameraHit.
        Console.WriteLine($"  camera {Vector3.Distance(ch.cam.position, ch.transform.position):F2} behind the pivot (zoom {ch.wheelDist:F1}), {(pc.fpCamera.gameObject.activeSelf ? "first" : "third")} person, scroll hint {(pc.scroll.activeSelf ? "shown" : "hidden")}");
        Console.WriteLine($"  player at {player.transform.position}, turned {player.transform.localEulerAngles.y:F0}, first-person camera tilted {pc.fpCamera.transform.localEulerAngles.x:F0}, cursor {Cursor.lockState}");
        Console.WriteLine($"  action bar {(pc.actionBar.activeSelf ? "shown" : "hidden")} [{Labels()}], press E {(pc.pressE.activeSelf ? "shown" : "hidden")}, door at {door.transform.position}");
        // The floor is printed one higher to match the numbers 1 to 3 given at index 0 to 2. The
        // traffic index is printed the same way.
        Console.WriteLine($"  elevator floor {elevator.floor + 1}, car at height {elevator.elevator.transform.localPosition.y:F2}, glitch {pc.ppp.chromaticAberration.settings.intensity:F2}");
        Console.WriteLine($"  traffic car at {traffic.transform.position} heading to waypoint {traffic.index + 1}, movie frame {video.frame}, scene loaded {SceneManager.loadedScene}");
    }
}
