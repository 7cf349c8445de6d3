/*
 * Stops the wheel Animator and the iTween found under the parent's first child when a collider
 * named Cart1, Cart2 or Cart3 enters this trigger.
 */
using UnityEngine;
using UnityEngine.UI;

public class CartTrigger : MonoBehaviour {
    private Animator wheelSpin;
    private iTween ite;

    // Use this for initialization
    void Start ()
    {
        wheelSpin = transform.parent.GetChild(0).GetChild(0).GetComponent<Animator>();
	}

    // Update is called once per frame
    void Update () {
		
	}

    public void OnTriggerEnter(Collider other)
    {
        ite = transform.parent.GetChild(0).GetComponent<iTween>();
        if (other.name == "Cart3" || other.name == "Cart2" || other.name == "Cart1")
        {
            wheelSpin.enabled = false;
            ite.enabled = false;
        }
    }
}
