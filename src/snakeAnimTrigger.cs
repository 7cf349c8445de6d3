using UnityEngine;

public class snakeAnimTrigger : MonoBehaviour
{
    Animator animator;
    Transform target;

    void Start()
    {
        animator = transform.GetChild(0).GetChild(0).GetComponent<Animator>();
        // The player is found once; each strike aims at where the player is at that moment.
        target = transform.root.Find("PlayerMaster").Find("PlayerRoot").GetChild(0).transform;
    }

    public void OnAttackPlayer()
    {
        animator.SetTrigger("strike");
        transform.GetChild(0).LookAt(target.position);
    }
}
