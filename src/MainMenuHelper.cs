/*
 * Handles main menu cues. When a zoom finishes, it either fades in the buttons and world select or
 * flags the menu music to fade out, depending on the last SwitchZoom value. It also greets or
 * resets the JinJanHelper, plays the book sound and toggles the candle's light and particles.
 */
using UnityEngine;

public class MainMenuHelper : MonoBehaviour {

    public GameObject[] mainMenuPrefabs;
    public AudioClip[] associatedAudio;

    /// <summary>
    /// Set by SwitchZoom ahead of a zoom and read when OnFinishedZoom runs.
    /// </summary>
    bool fadeInWS;
    bool storeIn;

    public void OnFinishedZoom()
    {
        MainMenu mm = FindObjectOfType<MainMenu>();
        if (fadeInWS)
        {
            mm.FadeIn(mm.transform.Find("UI/Buttons").GetComponent<Animator>());
            mm.FadeIn(mm.transform.Find("UI/WorldSelect").GetComponent<Animator>());
        }
        else
        {
            mm.fadeOutMusic = true;
            mm.fadeInMusic = false;
        }

    }

    public void SwitchZoom(bool b)
    {
        fadeInWS = b;
    }

    public void InitStore()
    {
        JinJanHelper jjh = FindObjectOfType<JinJanHelper>();
        // Trigger "0" is one the JinJanHelper never fires itself, and welcomed stays true until
        // ResetJinJan.
        jjh.GetComponent<Animator>().SetTrigger("0");
        jjh.welcomed = true;
        storeIn = !storeIn;
    }

    public void ResetJinJan()
    {
        JinJanHelper jjh = FindObjectOfType<JinJanHelper>();
        jjh.welcomed = false;
    }

    public void BookFlop () {
        GameManager.Master.soundManager.NewSound(associatedAudio[0], 1, false, false, Random.Range(0.8f, 1.1f), 1);
	}

    public void OnCandleButton()
    {
        Transform t = GameObject.Find("candlestick").transform;
        // The light's state before the toggle decides the new state of both the light and the
        // particles.
        bool active = t.Find("Point light").gameObject.activeSelf;
        t.Find("Point light").gameObject.SetActive(!active);
        t.Find("Particle System").gameObject.SetActive(!active);
        // BoolToInt of the old state gives the clip index, so the first entries of associatedAudio
        // serve the candle as well as the book.
        GameManager.Master.soundManager.NewSound(associatedAudio[GameManager.Master.BoolToInt(active)], 0, false, false, 1, 1);
    }
}
