using UnityEngine;

/// <summary>
/// Shows the detailed child 0 group up close, the coarse child 1 group further out, and neither
/// beyond that.
/// </summary>
public class TerrainLOD : MonoBehaviour {

    public float updateFrequency = 1;
    public float LOD_0_Range = 30;
    public float LOD_1_Range = 60;

    public float nextUpdate;
    public float playerDistance;

    //Terrain components
    private Transform p;
    private Renderer[] LOD_0;
    private Renderer[] LOD_1;

    // Use this for initialization
    void Start() {
        p = GameObject.Find("PlayerRoot").transform;
        // Both LOD groups are needed; with fewer than two children only the object's name is
        // logged.
        if (transform.childCount > 1)
        {
            // An array of the renderers in the first child object (LOD_0)
            LOD_0 = transform.GetChild(0).GetComponentsInChildren<Renderer>();
            // An array of the renderer in the second child object (LOD_1)
            LOD_1 = transform.GetChild(1).GetComponentsInChildren<Renderer>();
        }
        else
        {
            Debug.LogError(gameObject.name);
        }
    }
	
	// Update is called once per frame
	void Update () {
        // The check runs every updateFrequency seconds, not every frame, and measures to child 0's
        // collider bounds, so that child needs a Collider. With the default ranges, 25 shows
        // detail, 45 shows the coarse group and 70 hides both; exactly 30 or 60 falls to the
        // coarse branch.
        if (Time.time > nextUpdate)
        {
            // The distance between the player and the closest point on the grass chunk
            playerDistance = Vector3.Distance(transform.GetChild(0).GetComponent<Collider>().ClosestPointOnBounds(p.position),p.position);
            // If the player is closer than the max LOD_0 distance
            if (playerDistance < LOD_0_Range)
            {
                // Show the first LOD (detailed)
                for (int i = 0; i < LOD_0.Length; i++)
                {
                    LOD_0[i].enabled = true;
                }
                // Hide the second LOD
                for (int i = 0; i < LOD_1.Length; i++)
                {
                    LOD_1[i].enabled = false;
                }
            }
            // else If player is farther away than LOD_1 distance
            else if (playerDistance > LOD_1_Range)
            {
                // Hide both LODs
                for (int i = 0; i < LOD_0.Length; i++)
                {
                    LOD_0[i].enabled = false;
                }
                for (int i = 0; i < LOD_1.Length; i++)
                {
                    LOD_1[i].enabled = false;
                }
            }
            // Else show the second LOD (less detailed)
            else
            {
                // Hide the first LOD
                for (int i = 0; i < LOD_0.Length; i++)
                {
                    LOD_0[i].enabled = false;
                }
                // Show the second LOD
                for (int i = 0; i < LOD_1.Length; i++)
                {
                    LOD_1[i].enabled = true;
                }
            }
            // Stepping from the previous deadline keeps a fixed cadence; if Time.time has run
            // several steps ahead, the check repeats on following frames until it catches up.
            nextUpdate += updateFrequency;
        }
    }
}
