/*
 * Eases this object between a start pose and a final local pose, like a door, and offers open,
 * close, lock, unlock and look actions to a player inside its trigger. The delegates built in
 * Start change state or locked, then call RefreshActions so the player's list is rebuilt for the
 * new state. Update moves the object toward the pose chosen by state. When autoClose is above
 * zero, the object closes itself after that many seconds.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Interactible : MonoBehaviour {
    public int uses=-1;
    public bool translate, rotate;
    public bool setStartPos, setStartRot;
    public Vector3 startPos, startRot, finalPos, finalRot;
    public float speed=0.1f;
    public string labelOpen = "OPEN_DOOR";
    public string labelClose = "CLOSE_DOOR";
    public bool locked;
    public string labelUnlock;
    public string labelLock;
    public string labelLook;
    public GameObject lockGo;
    public bool state;

    int used;

    public float autoClose;

    public bool canOpen=false;
    public bool canClose=false;
    public bool canUnlock=false;
    public bool canLock=false;
    public bool canLook=false;

    System.Action aOpen, aClose, aUnlock, aLock, aLook;
    float timeOpen;

    PlayerController pc;

    void Start () {
        if (setStartPos) {
            // Read before any movement, so the pose placed in the scene becomes the closed pose.
            startPos = transform.localPosition;
        }

        if (setStartRot) {
            startRot = transform.localEulerAngles;
        }

        aOpen = () => {
            // Opening while locked leaves state unchanged but still rebuilds the list.
            if (!locked) state = true;
                
            RefreshActions();
        };
        aClose = () => {
            state = false;
            timeOpen = 0;
            RefreshActions();
        };
        aLock = () => {
            locked = true;
            RefreshActions();
        };
        aUnlock = () => {
            locked = false;
            RefreshActions();
        };
        aLook = () => {
        };
    }

    void Update() {
        if (state && autoClose > 0) {
            // A timeOpen of 0 means no countdown has started. On the first open frame it is loaded
            // with autoClose, e.g. 3; later frames subtract deltaTime until it drops below zero.
            // aClose resets it to 0 for the next opening.
            if (timeOpen == 0) {
                timeOpen = autoClose;
            }
            else {
                timeOpen -= Time.deltaTime;
                if (timeOpen < 0) {
                    timeOpen = 0;
                    state = false;
                    RefreshActions();
                }
            }
        }

        if (uses == -1 || used < uses) {
            if (state) {
                if (translate)
                    transform.localPosition = Vector3.Lerp(transform.localPosition, finalPos, speed);
                if (rotate)
                    transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(finalRot), speed);
            }
            else {
                if (translate)
                    transform.localPosition = Vector3.Lerp(transform.localPosition, startPos, speed);
                if (rotate)
                    transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(startRot), speed);
            }
        }
    }

    private void OnTriggerEnter(Collider other) {
        pc = other.GetComponent<PlayerController>();

        if (pc != null) {
            if (!pc.hasActions)
                PutActions();
        }
    }

    private void OnTriggerExit(Collider other) {
        PlayerController exiting = other.GetComponent<PlayerController>();
        if (exiting != null) {
            // pc is set to the exiting player so RemoveActions clears that player's list. It is
            // then set to null so later refreshes leave that player alone.
            pc = exiting;
            RemoveActions();
            pc = null;
        }
    }

    void PutActions() {
        if (pc != null) {
            // Only one of open and close is offered, chosen by the current state.
            if (canOpen && !state) pc.AddActions(labelOpen, aOpen);
            if (canClose && state) pc.AddActions(labelClose, aClose);
            if (canUnlock) pc.AddActions(labelUnlock, aUnlock);
            if (canLock) pc.AddActions(labelLock, aLock);
            if (canLook) pc.AddActions(labelLook, aLook);
        }
    }

    void RefreshActions() {
        RemoveActions();
        PutActions();
    }

    void RemoveActions() {
        if (pc != null) {
            pc.RemoveActions();
        }
    }
}
