/*
 * Plays the forward or backward animation to match a Toggle's state. forceTap starts it forward.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwapButton : MonoBehaviour {

    public bool forceTap;

    void Start ()
    {
        if (forceTap)
            GetComponent<Animator>().SetTrigger("forward");
    }

    public void OnTap(Toggle t)
    {
        Animator a = GetComponent<Animator>();
        if (t.isOn)
            a.SetTrigger("forward");
        else
            a.SetTrigger("backward");
    }
}
