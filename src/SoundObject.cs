/*
 * Plays a clip through the game's SoundManager with randomised pitch and volume. It runs when
 * OnActivateSound is called or, with isButton set, when an attached Button is clicked or an
 * attached Toggle changes. Awake also adds a ButtonBounce component unless dontBounce is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundObject : MonoBehaviour {
    public AudioClip[] clips;
    public int channel;
    public bool loop;
    public bool noOverlap;
    public bool isButton;
    public bool dontBounce;
    public float minPitch = 1f;
    public float maxPitch = 1f;
    public float minVol = 1f;
    public float maxVol = 1f;
    private void Awake() {
        if (!dontBounce) {
            gameObject.AddComponent<ButtonBounce>();
        }
        if (isButton) {
            if (GetComponent<Button>()) {
                GetComponent<Button>().onClick.AddListener(OnActivateSound);
            }
            else if (GetComponent<Toggle>()) {
                GetComponent<Toggle>().onValueChanged.AddListener(OnActivateSound);
            }
        }
    }
    public void OnActivateSound() {
        CreateSound();
    }
    /// <summary>
    /// This overload matches the signature of Toggle.onValueChanged, and its bool argument is
    /// ignored.
    /// </summary>
    public void OnActivateSound(bool b) {
        CreateSound();
    }

    private void CreateSound() {
        // Sounds are skipped during the first second after a level loads.
        if (Time.timeSinceLevelLoad < 1) { return; }
        AudioClip myClip = clips[0];
        if (clips.Length > 1) {
            // The integer Random.Range excludes its upper bound, so any index from 0 to Length
            // minus 1 can be chosen.
            myClip = clips[Random.Range(0, clips.Length)];
        }
        float myPitch = 1;
        float myVol = 1;
        // Pitch stays at 1 unless minPitch is below maxPitch; for example, 0.9 and 1.1 give a
        // float in that range.
        if (minPitch < maxPitch) {
            myPitch = Random.Range(minPitch, maxPitch);
        }

        if (minVol < maxVol) {
            myVol = Random.Range(minVol, maxVol);
        }
        GameManager.Master.soundManager.NewSound(myClip, channel, loop, noOverlap, myPitch, myVol);
    }
}
