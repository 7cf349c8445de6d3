/*
 * Trigger volume that, when a layer 8 collider enters, calls the root GuideMaster method chosen by
 * actionIndex (0 to 3) and then destroys itself.
 */
using UnityEngine;

public class GuideObject : MonoBehaviour {
    GuideMaster gm;
    public int actionIndex;

    void Start () {
        gm = transform.root.GetComponent<GuideMaster>();
    }

    void OnTriggerEnter(Collider t) {
        if (t.gameObject.layer == 8) {
            if (actionIndex == 0)
                gm.OnAdvanceStage();
            else if (actionIndex == 1)
                gm.OnGTO_Exit();
            else if (actionIndex == 2)
                gm.OnGTO_Enter();
            else if (actionIndex == 3)
                gm.OnActivateGrimmer(0);

            Destroy(gameObject);
        }
    }
}
