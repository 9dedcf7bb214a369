/*
 * Places a camera behind this transform at a scroll-set distance, and snaps it in front of any
 * obstacle other than the player that a backward ray hits. Each physics step positions the camera
 * first and then applies the scroll wheel, so a new distance takes effect on the next step.
 */
using UnityEngine;

public class CameraHit : MonoBehaviour
{
    public float maxDist;
    public float wheelDist;
    public float minDist;
    public float pointDist;
    public float camSpeed;
    public float camInSpeed;
    public float wheelSpeed;

    public Transform cam;

    public GameObject playerGo;

    public bool scrolled;

    Vector3 dir;

    // Start is called before the first frame update
    void Start()
    {
        wheelDist = minDist;
    }

    void FixedUpdate()
    {
        bool hitSomething = Physics.Raycast(transform.position, -transform.forward, out RaycastHit hit, wheelDist);
        Debug.DrawRay(transform.position, -transform.forward * wheelDist, Color.red);

        if (hitSomething && hit.collider.gameObject != playerGo)
        {
            cam.position = hit.point + transform.forward * pointDist;
        }
        else
        {
            cam.position = Vector3.Lerp(cam.position, transform.position - transform.forward * wheelDist, camSpeed);
        }

        if (Input.GetAxis("Mouse ScrollWheel") != 0f)
        {
            scrolled = true;
        }

        wheelDist -= Input.GetAxis("Mouse ScrollWheel") * wheelSpeed;
        // Clamping keeps wheelDist within [minDist, maxDist]. PlayerController treats wheelDist ==
        // minDist as first-person mode, so this exact clamp value matters.
        if (wheelDist < minDist) wheelDist = minDist;
        else if (wheelDist > maxDist) wheelDist = maxDist;
    }
}
