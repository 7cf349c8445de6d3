/*
 * Destroys this flower object, or asks the scene's GlobalInterface to pass it on.
 */
using UnityEngine;

public class FlowerHelper : MonoBehaviour {
	
	public void Burst () {
		Destroy (this.gameObject);
	}

	public void PassToNext () {
		FindObjectOfType <GlobalInterface>().FlowerAttemptPassToNext();
	}
}
