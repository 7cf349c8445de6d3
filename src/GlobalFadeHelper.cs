/*
 * OnTransition hides the logo camera and fades in the main menu's title screen. DropTheBass starts
 * the camera, book and candlestick animators and marks the intro as done.
 */
using UnityEngine;

public class GlobalFadeHelper : MonoBehaviour {

    public void OnTransition()
    {
        // GameObject.Find only returns active objects, so once LogoCam is off a second call finds
        // nothing.
        GameObject.Find("LogoCam").SetActive(false);
        MainMenu mm = FindObjectOfType<MainMenu>();
        mm.FadeIn(mm.transform.Find("TitleScreen").GetComponent<Animator>());
    }

    public void DropTheBass()
    {
        Camera.main.GetComponent<Animator>().SetTrigger("Start");
        GameObject.Find("BookRoot").GetComponent<Animator>().SetTrigger("Start");
        GameObject.Find("candlestick").GetComponent<Animator>().SetTrigger("Start");
        GameManager.Master.didIntro = true;
    }
}
