using UnityEngine;

public class iTweenCartObstacle : MonoBehaviour
{
    public GameObject cartObstacle;
    Animator animator;

    // Start is called before the first frame update
    void Start()
    {
        // Replaces the Inspector value with the first child; needs at least one child.
        cartObstacle = transform.GetChild(0).gameObject;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onTrigger()
    {
        cartObstacle.GetComponent<Animator>().enabled = false;
    }
}
