/*
 * Passes berry and star awards to the GlobalInterface on this object's root transform.
 */
using UnityEngine;

public class StarHelper : MonoBehaviour {

	public void AddBerries () {
        transform.root.GetComponent<GlobalInterface>().AddBerries();
	}

    public void LevelEndAwardStar()
    {
        transform.root.GetComponent<GlobalInterface>().LevelEndAwardStar();
    }
}
