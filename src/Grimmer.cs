/*
 * Moves this object toward the object named Shifter each frame while chase is on, facing it level,
 * until it comes within one unit. It then plays a grab animation and reports the catch to the
 * PlayerController on Shifter's parent. A follow distance, gap, widens over time while no slow
 * time remains.
 */
using UnityEngine;

public class Grimmer : MonoBehaviour {
    public float gap;
    private bool gottem;
    public bool chase = true;
    public Transform p;

    private void Start() {
        p = GameObject.Find("Shifter").transform;
    }

    private void Update() {
        if (chase) {
            transform.LookAt(new Vector3(p.position.x, p.parent.parent.position.y, p.position.z));

            if (!gottem) {
                float dist = Vector3.Distance(transform.position, p.position);

                // Outside gap it closes at 8 units per second, inside at 5; dist is measured
                // before this frame's move.
                if (dist > gap) {
                    transform.position = Vector3.MoveTowards(transform.position, new Vector3(p.position.x, p.parent.position.y, p.position.z), Time.deltaTime * 8f);
                }
                else {
                    transform.position = Vector3.MoveTowards(transform.position, new Vector3(p.position.x, p.parent.position.y, p.position.z), Time.deltaTime * 5f);
                }

                // Grab sets gottem, which stops all further movement and repeat catches.
                if (dist < 1f) {
                    Grab();
                    p.parent.GetComponent<PlayerController>().Caught();
                }

                // While slow time is left it is spent instead of widening gap; a gap of 10 from
                // GuideMaster drops to 8 on the first frame without slow time.
                if (p.parent.GetComponent<PlayerController>().slowTimeRemaining > 0f)
                    p.parent.GetComponent<PlayerController>().slowTimeRemaining -= Time.deltaTime;
                else if (gap < 8f)
                    gap += 0.6f * Time.deltaTime;
                else
                    gap = 8f;
            }
        }
    }

    public void Grab() {
        gottem = true;
        transform.GetChild(0).GetComponent<Animator>().SetTrigger("Grab");
    }
}
