using UnityEngine;

public class snakeAnimTrigger : MonoBehaviour
{
    Animator animator;
    Vector3 targetPosition;

    void Start()
    {
        animator = transform.GetChild(0).GetChild(0).GetComponent<Animator>();
        // Read once, so strikes aim at the player's starting position, not its current one.
        targetPosition = transform.root.Find("PlayerMaster").Find("PlayerRoot").GetChild(0).transform.position;
    }

    public void OnAttackPlayer()
    {
        animator.SetTrigger("strike");
        transform.GetChild(0).LookAt(targetPosition);
    }
}
