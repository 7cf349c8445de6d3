/*
 * Forwards the cellular-data, retry and quit choices to the scene's GetAssetBundles. That object
 * is looked up once in Start, so gab is unset before then.
 */
using UnityEngine;

public class InitMenuHelper : MonoBehaviour {

    GetAssetBundles gab;

    void Start()
    {
        gab = FindObjectOfType<GetAssetBundles>();
    }

    public void OnCellularDataYes()
    {
        gab.OnCellularDataYes();
    }

    public void OnCellularDataNo()
    {
        gab.OnCellularDataNo();
    }

    public void OnTryAgain()
    {
        gab.OnTryAgain();
    }

    public void OnQuit()
    {
        gab.OnQuit();
    }
}
