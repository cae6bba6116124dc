// Stand-in for the game's ad networks: no ad service is reached. Each request writes one line naming
// the interstitial asked for. Its object also carries the music AudioSource.
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    public static AdsManager Instance;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void ShowUnityAdmobOrCB()
    {
        Debug.Log("Ad: interstitial ShowUnityAdmobOrCB");
    }

    public void ShowAdmobInterstitialCBOrUnity()
    {
        Debug.Log("Ad: interstitial ShowAdmobInterstitialCBOrUnity");
    }

    public void ShowCBorAdmobInterstitial()
    {
        Debug.Log("Ad: interstitial ShowCBorAdmobInterstitial");
    }
}
