using UnityEngine;

/// <summary>
/// Sits on a bird obstacle's root, the parent of its trigger hitbox. The first child is the bird
/// with its iTweenEvent, and the bird's first child holds the Animator; both wait disabled until
/// the player reaches the trigger.
/// </summary>
public class BirdTrigger : MonoBehaviour
{
	Animator a;
	iTweenEvent ite;

	void Start()
	{
		a = transform.GetChild(0).GetChild(0).GetComponent<Animator>();
		ite = transform.GetChild(0).GetComponent<iTweenEvent>();
	}

	/// <summary>
	/// Called by PlayerController when the player's trigger hits this obstacle's hitbox.
	/// </summary>
	public void OnTrigger()
	{
		a.enabled = true;
		ite.enabled = true;
	}
}
