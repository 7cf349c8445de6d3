/*
 * Classifies a hazard into an id by its parent's name and, when asked, replaces a destroyable
 * hazard with a dust effect. Other code can call DestroyMe directly or set destroyMe, which Update
 * acts on once and then clears.
 */
using UnityEngine;

public class HazardObject : MonoBehaviour {
    public HazardType hazardType;
    public ReactionType reactionType;
    public int id;
    public bool destroyMe;
    private GameObject dust;

    private void Update() {
        if (destroyMe) {
            DestroyMe();
            destroyMe = false;
        }
    }

    private void Start() {
        // Checks run in order and the first match wins, so a parent named Spikes_Hoop gets 0. Any
        // of the three wagon names gives 14, and names that match nothing get 99.
        if (transform.parent.name.Contains("Spikes"))
            id = 0;
        else if (transform.parent.name.Contains("Sunray"))
            id = 1;
        else if (transform.parent.name.Contains("FallenLog"))
            id = 2;
        else if (transform.parent.name.Contains("Pitfall"))
            id = 3;
        else if (transform.parent.name.Contains("LeafMound"))
            id = 4;
        else if (transform.parent.name.Contains("All3Lanes"))
            id = 5;
        else if (transform.parent.name.Contains("OneHump"))
            id = 6;
        else if (transform.parent.name.Contains("TwoHumps"))
            id = 7;
        else if (transform.parent.name.Contains("Pinecone"))
            id = 8;
        else if (transform.parent.name.Contains("Hoop"))
            id = 9;
        else if (transform.parent.name.Contains("Bird"))
            id = 10;
        else if (transform.parent.name.Contains("Snake"))
            id = 11;
        else if (transform.parent.name.Contains("Beetle"))
            id = 12;
        else if (transform.parent.name.Contains("Roots"))
            id = 13;
        else if (transform.parent.name.Contains("WoodWagon_Obstacle") || transform.parent.name.Contains("LittleWagon_Obstacle") || transform.parent.name.Contains("RedWagon_Obstacle"))
            id = 14;
        else
            id = 99;
    }

    public void DestroyMe() {
        // Only Destroy reactions act, and id 1 (Sunray parents) is never removed here.
        if (reactionType == ReactionType.Destroy && id != 1) {
            // The dust uses the player's third projectile prefab, placed at the parent and turned
            // -90 degrees on X.
            dust = Instantiate(FindObjectOfType<PlayerController>().projectilePFs[2], transform.parent.position, Quaternion.identity);
            dust.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);

            // Destroying the parent also removes this object; LevelMaster on the root receives the
            // dust with a 2 second value for cleanup.
            Destroy(transform.parent.gameObject);
            transform.root.GetComponent<LevelMaster>().CleanUpObject(dust, 2f);
        }
    }
}
