/*
 * On trigger contact, calls DestroyMe on any collider carrying a HazardObject component.
 */
using UnityEngine;

public class SpecialAbility : MonoBehaviour
{
    void OnTriggerEnter(Collider c)
    {
        if (c.GetComponent<HazardObject>())
        {
            c.GetComponent<HazardObject>().DestroyMe();
        }
    }
}
