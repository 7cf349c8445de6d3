/*
 * Holds placement settings for a scene prop. It drops the prop onto whatever collider lies below
 * it and records trigger contact once canCheckForCol is set.
 */
using UnityEngine;

public class PropObject : MonoBehaviour
{
    public int size;
    public float groundOffset;
    public float prefMinScale = .9f;
    public float prefMaxScale = 1.1f;

    public float prefMinPosOffset;
    public float prefMaxPosOffset;
    public float prefMinRot;
    public float prefMaxRot;

    public bool useUniformScale;
    public bool billboard;

    [HideInInspector]
    public bool col;
    [HideInInspector]
    public bool canCheckForCol;

    Transform c;
    RaycastHit hit;

    void Start ()
    {

    }

    void Update()
    {
        
    }

    public void SetOnGround()
    {
        // Casts straight down up to 1000 units from the current position. If nothing is hit, the
        // prop stays where it is.
        if (Physics.Raycast(transform.position, Vector3.down, out hit, 1000.0f))
        {
            transform.position = hit.point + Vector3.up * groundOffset;
        }
    }

    void OnTriggerEnter()
    {
        if(canCheckForCol)
        {
            print("yep");
            col = true;
        }
    }
}
