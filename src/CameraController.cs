/*
 * Makes a rig follow the PlayerRoot sibling while canUpdate is set. The position takes the
 * player's x and y and its first child's z, and two nested pivots ease toward the player's
 * rotation.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraController : MonoBehaviour {
    public float speed;
    public bool canUpdate;

    private Transform p;
	private Vector3 camLerpRoot;

 	// Use this for initialization
	void Start ()
    {
        p = transform.parent.Find("PlayerRoot");
	}

    // Update is called once per frame
    void Update () {
        if (canUpdate)
        {
            transform.position = new Vector3 (p.position.x, p.position.y, p.GetChild(0).position.z);

            // The outer pivot eases toward a yaw-only target at 2 times deltaTime. The inner pivot
            // below eases toward pitch and roll at 0.5 times deltaTime, so tilt lags more than
            // heading.
            transform.GetChild(1).transform.eulerAngles = new Vector3(0, p.eulerAngles.y, 0);
            transform.GetChild(0).rotation = Quaternion.Slerp(transform.GetChild(0).rotation, transform.GetChild(1).rotation, 2 * Time.deltaTime);

            transform.GetChild(0).GetChild(1).transform.eulerAngles = new Vector3(p.eulerAngles.x, transform.GetChild(0).eulerAngles.y, p.eulerAngles.z);
            transform.GetChild(0).GetChild(0).rotation = Quaternion.Slerp(transform.GetChild(0).GetChild(0).rotation, transform.GetChild(0).GetChild(1).rotation, 0.5f * Time.deltaTime);
        }
    }
}
