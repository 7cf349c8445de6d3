/*
 * Scrolls the credits content upward while rollIt is set. At the end it fades back to the menu
 * buttons and resets the content a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RollCredits : MonoBehaviour
{
    public float speed;
    public bool rollIt;

    public void OnExit()
    {
        rollIt = false;
        // Puts the content back at its reset height and disables the ScrollRect until Update
        // enables it again on the next roll.
        transform.GetChild(2).GetChild(0).GetChild(0).localPosition = new Vector3(0, -5083.5f, 0);
        transform.Find("Rect").GetComponent<ScrollRect>().enabled = false;
    }

    public void OnDelayExit()
    {
        StartCoroutine(DelayReset());
    }

    void Update ()
    {
        if (rollIt)
        {
            transform.Find("Rect").GetComponent<ScrollRect>().enabled = true;

            // Holding the left mouse button pauses the automatic scroll, leaving the enabled
            // ScrollRect free for manual dragging.
            if (!Input.GetMouseButton(0))
                transform.GetChild(2).GetChild(0).GetChild(0).Translate(Vector3.up * speed * Time.deltaTime);

            // Past this height the credits have fully scrolled, so rolling stops, the credits fade
            // out, the menu's buttons come back and a reset follows.
            if (transform.GetChild(2).GetChild(0).GetChild(0).localPosition.y > 5859)
            {
                rollIt = false;
                transform.root.GetComponent<MainMenu>().FadeOut(gameObject.GetComponent<Animator>());
                transform.root.GetComponent<MainMenu>().FadeIn(transform.root.Find("UI/Buttons").GetComponent<Animator>());
                OnDelayExit();
            }
        }
	}

    IEnumerator DelayReset()
    {
        // Waits one second after the fades start before resetting.
        yield return new WaitForSeconds(1);
        OnExit();
    }
}
