using UnityEngine;
using UnityEngine.UI;

public class stickerAnim : MonoBehaviour
{
    public Transform init;
    Image fillAmount;
    float percentage;
    public bool canAnim;
    float triggerPerc = 1f / 12f;
    int i;
    Animator anim;
    Image sticker;

    public void Init()
    {
        fillAmount = init.Find("LoadBarBG").Find("TotalFillMask").GetChild(0).GetComponent<Image>();
    }

    void Update()
    {
        if (canAnim)
        {
            percentage = fillAmount.fillAmount;
            // One sticker per frame at most; if the bar jumps several twelfths, the rest follow on
            // later frames.
            if (percentage >= triggerPerc)
            {
                if (i < 12)
                {
                    // Stickers are children 1 to 12 of init.
                    sticker = init.GetChild(i + 1).GetChild(0).GetComponent<Image>();
                    anim = init.GetChild(i + 1).GetComponent<Animator>();
                    sticker.enabled = true;
                    anim.SetTrigger("thing");
                    i += 1;
                    triggerPerc += 1f / 12f;
                }
            }
        }
    }
}
