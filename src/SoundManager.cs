/*
 * Creates sounds as child GameObjects under the scene object named GlobalAudio and routes each one
 * to a mixer group. NewSound builds a GameObject named after the clip and gives it an AudioSource.
 * It also adds a SoundHelper, which plays the sound and, for non-looping sounds, later destroys
 * it. SetAudioMixerChannels reassigns mixer groups for the sounds already under the first three
 * GlobalAudio children.
 */
using UnityEngine.Audio;
using UnityEngine;

public class SoundManager : MonoBehaviour {
    public AudioMixerGroup[] audioChannels;
    public Transform globalAudio;

    public AudioSource NewSound(AudioClip clip, int channel = 0, bool loop = false, bool noOverlap = false, float pitch = 1f, float volume = 1f) {
        //next line makes sure the sound isn't already playing    
        if (noOverlap) {
            globalAudio = GameObject.Find("GlobalAudio").transform;
            // Only names are compared, so any existing object under FX, Music or Ambient with the
            // clip's name blocks a new one, and the caller then receives null.
            if (globalAudio.Find("FX/" + clip.name) || globalAudio.Find("Music/" + clip.name) || globalAudio.Find("Ambient/" + clip.name)) {
                return null;
            }
        }
        GameObject newSoundEffect = new GameObject(clip.name);
        // The channel index picks a child of GlobalAudio (FX, Music, Ambient) and, past Master, its
        // mixer group in audioChannels, as SetAudioMixerChannels does.
        newSoundEffect.transform.parent = GameObject.Find("GlobalAudio").transform.GetChild(channel);
        newSoundEffect.AddComponent<AudioSource>();
        AudioSource aS = newSoundEffect.GetComponent<AudioSource>();
        aS.clip = clip;
        aS.pitch = pitch;
        aS.volume = volume;
        newSoundEffect.AddComponent<SoundHelper>();
        SoundHelper sh = newSoundEffect.GetComponent<SoundHelper>();
        // For example, channel 0 uses audioChannels[1], so index 0 itself is never picked here.
        aS.outputAudioMixerGroup = audioChannels[channel + 1];
        // SoundHelper reads loop in its Start, which runs after this method returns, so setting it
        // here still stops looping sounds from being destroyed.
        sh.loop = loop;
        aS.loop = loop;
        return aS;
    }

    public void SetAudioMixerChannels() {
        globalAudio = GameObject.Find("GlobalAudio").transform;
        // Only the first three children are visited, matching mixer groups 1 to 3, and every sound
        // under them must have an AudioSource.
        for (int i = 0; i < 3; i++) {
            for (int j = 0; j < globalAudio.GetChild(i).childCount; j++) {
                globalAudio.GetChild(i).GetChild(j).GetComponent<AudioSource>().outputAudioMixerGroup = audioChannels[i + 1];
            }
        }
    }
}
