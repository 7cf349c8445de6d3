/*
 * For every physics step a collider stays inside, this hands that collider and both allow flags to
 * the PlayerController two parents up.
 */
using UnityEngine;

public class TriggerScript : MonoBehaviour {

    public bool allowHazard;
    public bool allowPickup;

    private void OnTriggerStay(Collider c)
    {
        PlayerController p = transform.parent.parent.GetComponent<PlayerController>();
        p.OnTriggerDisambiguate(c, allowHazard, allowPickup);
    }
}
