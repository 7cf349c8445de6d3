/*
 * Forwards a text-change cue to the scene's GuideMaster, found anew on each call.
 */
using UnityEngine;

public class PromptBoxHelper : MonoBehaviour {

	public void OnChangeText () {
        FindObjectOfType<GuideMaster>().OnChangeText();
	}
}
