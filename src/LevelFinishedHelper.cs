/*
 * Handles the level-end screen. It fades in the continue section and awards a star one second
 * later. It also reveals the continue button and plays rune sounds.
 */
using UnityEngine;
using System.Collections;

public class LevelFinishedHelper : MonoBehaviour {

    public AudioClip[] associatedAudio;

    public void ShowButtons()
    {
        // The fade uses the GlobalInterface on transform.root, while the delayed star call
        // searches the whole scene.
        transform.root.GetComponent<GlobalInterface>().FadeIn(transform.Find("ContinueSection").GetComponent<Animator>());
        StartCoroutine(Waitasec());
    }

    IEnumerator Waitasec()
    {
        yield return new WaitForSeconds(1.0f);
        FindObjectOfType<GlobalInterface>().LevelEndAwardStar();
    }

    public void OnRuneComboFinished()
    {
        transform.parent.parent.Find("ContinueButton").gameObject.SetActive(true);
    }

	public void RuneCollision () {
        // Needs at least two clips: index 0 for collisions, played with a random factor between
        // 0.8 and 1.1, and index 1 for the ambient sound.
        GameManager.Master.soundManager.NewSound(associatedAudio[0], 0, false, false, Random.Range(0.8f, 1.1f), 1);
	}

    public void RuneAmbient()
    {
        GameManager.Master.soundManager.NewSound(associatedAudio[1], 0, false, false, 1, 1);
    }
}
