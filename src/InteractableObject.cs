/*
 * Pickup that, once OnLoot runs, flies toward the object named Shifter with growing speed and
 * destroys itself within one unit of it. StartAnim starts its child's Animator after a random
 * delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InteractableObject : MonoBehaviour {
    public int id;
    private bool looted, canCollect;
    private Transform p;
    public float speed;
    public float scaleSpeed = 1f;
    public float acceleration = 40f;

    private void Start () {
        p = GameObject.Find("Shifter").transform;
    }

    private IEnumerator AnimDelay() {
        // A 0 to 1 second delay staggers pickups that are started together.
        yield return new WaitForSeconds(Random.Range(0f, 1f));
        transform.GetChild(0).GetComponent<Animator>().enabled = true;
    }

    public void StartAnim() {
        StartCoroutine(AnimDelay());
    }

    private void Update () {
        if (looted) {
            // Speed grows by acceleration per second; with 40, half a second adds 20 units per
            // second.
            speed += acceleration * Time.deltaTime;
            if (Vector3.Distance(transform.position, p.position) > 1f) {
                transform.position = Vector3.MoveTowards(transform.position, p.position, speed * Time.deltaTime);
            } else {
                Destroy(gameObject);
            }
        }
    }

    public void OnLoot() {
        looted = true;
        GetComponent<Collider>().enabled = false;
    }

    private IEnumerator DelayCollection() {
        yield return new WaitForSeconds(.25f);
    }
}
