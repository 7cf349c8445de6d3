/*
 * Animates a pair of idle characters. Every frame it checks three deadlines against Time.time,
 * fires a blink or idle trigger when one passes, and sets a new random deadline.
 */
using UnityEngine;

public class JinJanHelper : MonoBehaviour {

    Animator a;
    public bool welcomed;

    /// <summary>
    /// All three deadlines start at zero, so both blinks and an idle fire on the first Update.
    /// </summary>
    float jinNextBlink;
    float janNextBlink;
    float jjNextIdle;

	void Start () {
        a = GetComponent<Animator>();
	}

    void Update()
    {
        if (Time.time > jinNextBlink)
        {
            a.SetTrigger("JinBlink");
            jinNextBlink = Time.time + Random.Range(2.0f, 3.0f);
        }

        if (Time.time > janNextBlink)
        {
            a.SetTrigger("JanBlink");
            janNextBlink = Time.time + Random.Range(2.0f, 3.0f);
        }

        if (Time.time > jjNextIdle)
        {
            // Integer Random.Range excludes the maximum, so this picks trigger "1" or "2"; "3" is
            // fired only by Approval.
            a.SetTrigger(Random.Range(1,3).ToString());
            jjNextIdle = Time.time + Random.Range(20.0f, 40.0f);
        }
    }

    public void Approval()
    {
        a.SetTrigger("3");
        jjNextIdle = Time.time + Random.Range(20.0f, 40.0f);
    }
}
