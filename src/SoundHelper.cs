/*
 * Plays the AudioSource on its own GameObject at start and, unless loop is set, destroys that
 * GameObject once the clip length plus extraTime has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundHelper : MonoBehaviour {
    AudioSource soundSource;
    public float clipLength;
    public bool loop;
    public float extraTime;
    // Start is called before the first frame update
    void Start() {
        soundSource = GetComponent<AudioSource>();
        // Any value set for clipLength in the Inspector is replaced here by the clip's actual
        // length.
        clipLength = soundSource.clip.length;
        soundSource.Play();
        if (!loop) {
            StartCoroutine(DestroyOnFinish());
        }
    }
    IEnumerator DestroyOnFinish() {
        yield return new WaitForSeconds(clipLength + extraTime);
        Destroy(gameObject);
    }
}
