/*
 * Gives a UI Button or Toggle a press bounce. The first pointer down wraps the control in a clone
 * of a shared animated prefab, which takes the control's place in the hierarchy, and pointer up
 * fires the clone's Up trigger. FinishClick, run on an object whose first child carries this
 * script, calls OnEndClick there to unwrap the control again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ButtonBounce : MonoBehaviour {
    /// <summary>
    /// Animator of the live wrapper clone. Unity treats it as null once the clone is destroyed, so
    /// a later press builds a new wrapper instead of retriggering.
    /// </summary>
    private Animator anim;
    private int siblingIndex;
    private bool isInteractable;

    // Use this for initialization
    void Start ()
    {
        EventTrigger trigger = gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entry1 = new EventTrigger.Entry();
        EventTrigger.Entry entry2 = new EventTrigger.Entry();

        // Pointer Down
        entry1.eventID = EventTriggerType.PointerDown;
        entry1.callback.AddListener((eventData) => { OnButtonDown(); });

        // Pointer Up
        entry2.eventID = EventTriggerType.PointerUp;
        entry2.callback.AddListener((eventData) => { OnButtonUp(); });

        trigger.triggers.Add(entry1);
        trigger.triggers.Add(entry2);
    }

    void OnButtonDown ()
    {
        if (GetComponent<Button>())
            if (GetComponent<Button>().interactable)
                isInteractable = true;
        if (GetComponent<Toggle>())
            if (GetComponent<Toggle>().interactable)
                isInteractable = true;

        if (isInteractable)
        {
            if (!anim)
            {
                siblingIndex = transform.GetSiblingIndex();

                // Instantiating under this transform and zeroing localPosition centres the clone
                // on the control, with a matching size. SetParent then keeps that world position
                // while moving the clone to the control's parent at the control's old sibling
                // index, so the clone draws in the same slot.
                GameObject clone = Instantiate(GameManager.Master.buttonBouncePrefab, transform);

                anim = clone.GetComponent<Animator>();
                anim.GetComponent<RectTransform>().sizeDelta = transform.GetComponent<RectTransform>().sizeDelta;
                anim.transform.localPosition = Vector3.zero;
                anim.transform.SetParent(transform.parent);
                anim.transform.SetSiblingIndex(siblingIndex);
                anim.transform.localScale = Vector3.one; 

                // Reparent the GameObject
                transform.SetParent(anim.transform);
            }
            else
            {
                anim.SetTrigger("Down");
            }
        }
    }

    void OnButtonUp ()
    {
        if (isInteractable)
        {
            anim.SetTrigger("Up");
            isInteractable = false;
        }
    }

    public void FinishClick()
    {
        transform.GetChild(0).GetComponent<ButtonBounce>().OnEndClick();
    }

    public void OnEndClick()
    {
        // Unwrap: the control goes back under the wrapper's parent at the saved index, then the
        // clone is destroyed, which also clears anim for the next press.
        transform.SetParent(anim.transform.parent);
        transform.SetSiblingIndex(siblingIndex);
        Destroy(anim.gameObject);
    }
    
}
