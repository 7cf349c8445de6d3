/*
 * Each frame, this object's local x tracks the loading bar image's fill amount.
 */
using UnityEngine;

public class LoadingRun : MonoBehaviour
{
    void Start()
    {

    }

    void Update ()
    {
        transform.localPosition = new Vector2(transform.parent.parent.Find("TotalFillMask").GetChild(0).GetComponent<UnityEngine.UI.Image>().fillAmount, 0);
    }
}
