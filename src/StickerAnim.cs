/*
 * Reveals up to twelve stickers as a fill bar grows, one for each twelfth of its fill; Init must
 * run before canAnim is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class stickerAnim : MonoBehaviour
{
    public Transform init;
    Image fillBar;
    float percentage;
    public bool canAnim;
    /// <summary>
    /// Next reveal threshold: it rises by 1/12 per sticker, so the sixth appears at fill 0.5.
    /// </summary>
    float triggerPerc = 1f / 12f;
    int stickersShown;
    Animator anim;
    Image sticker;

    public void Init()
    {
        fillBar = init.Find("LoadBarBG").Find("TotalFillMask").GetChild(0).GetComponent<Image>();
    }

    void Update()
    {
        if (canAnim)
        {
            percentage = fillBar.fillAmount;
            // At most one sticker is revealed per frame, so a large jump catches up over several
            // frames.
            if (percentage >= triggerPerc)
            {
                if (stickersShown < 12)
                {
                    sticker = init.GetChild(stickersShown + 1).GetChild(0).GetComponent<Image>();
                    anim = init.GetChild(stickersShown + 1).GetComponent<Animator>();
                    sticker.enabled = true;
                    anim.SetTrigger("thing");
                    stickersShown += 1;
                    triggerPerc += 1f / 12f;
                }
            }
        }
    }
}
