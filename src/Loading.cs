/*
 * Restores normal time, waits two seconds, shows an interstitial only after a home return from
 * play, waits two more seconds and loads MainMenu.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loading : MonoBehaviour
{
    void Start()
    {
        Time.timeScale = 1f;
        StartCoroutine("LoadingMain");
        AdsManager.Instance.GetComponent<AudioSource>().volume = 1f;
    }

    IEnumerator LoadingMain()
    {
        yield return new WaitForSeconds(2f);

        if (PlayUI.IsHomeClick)
        {
            // Clearing the flag limits the ad to one per home return.
            PlayUI.IsHomeClick = false;
            AdsManager.Instance.ShowCBorAdmobInterstitial();
        }

        yield return new WaitForSeconds(2f);
        Application.LoadLevel("MainMenu");
    }
}
