/*
 * Starts a wagon when a collider carrying a TriggerScript enters. It does this by enabling an
 * Animator and an iTweenEvent near this trigger.
 */
using UnityEngine;

public class WagonStartTrigger : MonoBehaviour {

    Animator a;
    iTweenEvent ite;
    Collider c;

    // Use this for initialization
    void Start () {
        // Relies on sibling order: the parent's first child holds the iTweenEvent, and that
        // child's first child holds the Animator.
        a = transform.parent.GetChild(0).GetChild(0).GetComponent<Animator>();
        ite = transform.parent.GetChild(0).GetComponent<iTweenEvent>();
    }
	
    public void OnTriggerEnter(Collider c)
    {
        if (c.GetComponent<TriggerScript>())
        {
            a.enabled = true;
            ite.enabled = true;
        }
    }
}
