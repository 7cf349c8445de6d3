/*
 * OnExit hides the sphere. While it is active, any collider with a HazardObject entering its
 * trigger is destroyed.
 */
using UnityEngine;

public class ProtectionSphereHelper : MonoBehaviour {

    public void OnExit()
    {
        gameObject.SetActive(false);
    }

    void OnTriggerEnter(Collider c)
    {
        if (c.GetComponent<HazardObject>())
            c.GetComponent<HazardObject>().DestroyMe();
    }
}
