/*
 * Drives the main menu's panels, bus purchase and level unlock display, with all progress kept in
 * PlayerPrefs. The bus being shown is whichever of the Bus1 and Bus2 objects is active, since
 * GameObject.Find returns only active objects. The chosen bus and level are saved under Bus and
 * Level before the GamePlay scene loads, and the cash and unlock keys written during play are read
 * back here on Awake.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public GameObject LoadingPanel, MainMenuPanel, LevelsPanel,LockImage;
    public GameObject BusSelectionPanel;
    public GameObject Bus1, Bus2;
    int l;
    public GameObject PlayButton, BuyButton, NoCashMsg, NewBusUnlockMsg;
    public Text Price,TotalCash;
    public int Bus2Price;
    public Button[] LevelButton;
    public Sprite UnlockBg;
    public GameObject MainCamera;
    int currentTotalCash;

    void Awake()
    {
        Time.timeScale = 1f;
        // A next-level request from play skips straight to bus selection; clearing the flag lets a
        // later menu visit start on the main panel.
        if (PlayUI.IsNextLevelButtonClick)
        {
            OnPlayClick();
            PlayUI.IsNextLevelButtonClick = false;
            AdsManager.Instance.GetComponent<AudioSource>().volume = 1f;
        }
        CheckLevelsStatus();
        CashStatus();

    }

    /// <summary>
    /// Keeps the balance at 100 or more: a stored 0, or a missing key, which reads as 0, becomes
    /// 100 before it is shown.
    /// </summary>
    void CashStatus()
    {
        currentTotalCash = PlayerPrefs.GetInt("TotalCash");

        if (currentTotalCash < 100)
        {
            PlayerPrefs.SetInt("TotalCash", 100);
            currentTotalCash = PlayerPrefs.GetInt("TotalCash");
        }

        TotalCash.text = currentTotalCash.ToString();
    }

    /// <summary>
    /// Bus1 is always playable, while Bus2 shows its price and the Buy button until Bus2 is stored
    /// as 1. If neither bus object is active, the buttons are left as they were.
    /// </summary>
    void BusLockStatus()
    {
        if (GameObject.Find("Bus1"))
        {
            BuyButton.SetActive(false);
            PlayButton.SetActive(true);
        }
        else if (GameObject.Find("Bus2"))
        {
            if (PlayerPrefs.GetInt("Bus2") == 1)
            {
                BuyButton.SetActive(false);
                PlayButton.SetActive(true);
            }
            else
            {
                BuyButton.SetActive(true);
                Price.text = Bus2Price.ToString();
                PlayButton.SetActive(false);
            }
        }
        
    }

    public void OnPlayClick()
    {
        MainMenuPanel.SetActive(false);
        BusSelectionPanel.SetActive(true);
        MainCamera.GetComponent<Animator>().SetBool("BusSelection", true);
    }

    public void OnBusSelectionPlayClick()
    {
        BusSelectionPanel.SetActive(false);
        LevelsPanel.SetActive(true);

        // Saves 1 or 2 under Bus for the play scene; if neither bus is active, the previous value
        // stays.
        if (GameObject.Find("Bus1"))
        {
            PlayerPrefs.SetInt("Bus", 1);
        }
        else if (GameObject.Find("Bus2"))
        {
            PlayerPrefs.SetInt("Bus", 2);
        }
        
    }

    /// <summary>
    /// Swaps the two bus models, then refreshes the buttons for the one now showing.
    /// </summary>
    public void OnNextBusClick()
    {
        if (GameObject.Find("Bus1"))
        {
            Bus1.SetActive(false);
            Bus2.SetActive(true);
        }
        else if (GameObject.Find("Bus2"))
        {
            Bus2.SetActive(false);
            Bus1.SetActive(true);
        }
        BusLockStatus();
    }

    /// <summary>
    /// A b of 1 returns from bus selection to the main panel and its camera pose, and a b of 2
    /// returns from levels to bus selection. Other values change only the buttons.
    /// </summary>
    public void OnBackClick(int b)
    {
        if (b == 1)
        {
            BusSelectionPanel.SetActive(false);
            MainMenuPanel.SetActive(true);
            MainCamera.GetComponent<Animator>().SetBool("BusSelection", false);
        }
        else if(b == 2)
        {
            LevelsPanel.SetActive(false);
            BusSelectionPanel.SetActive(true);
        }

        BusLockStatus();
    }


    public void OnExitClick()
    {
        Debug.Log("Exit");
        Application.Quit();
    }

    public void OnBuyClick()
    {
        if (GameObject.Find("Bus2"))
        {
            if (PlayerPrefs.GetInt("TotalCash") >= Bus2Price)
            {
                // The price comes off the stored balance; CashStatus then reapplies the 100 floor,
                // so 150 minus a price of 100 is shown and saved as 100.
                PlayerPrefs.SetInt("TotalCash", PlayerPrefs.GetInt("TotalCash") - Bus2Price);
                PlayerPrefs.SetInt("Bus2", 1);
                StartCoroutine("NewVehicleUnlock");
                BuyButton.SetActive(false);
                PlayButton.SetActive(true);
                CashStatus();
            }
            else
            {
                StartCoroutine("NoCashAvailable");
            }
        }
    }

    /// <summary>
    /// Shows the message for two seconds of scaled time, which runs because Awake set the time
    /// scale to 1.
    /// </summary>
    IEnumerator NoCashAvailable()
    {
        NoCashMsg.SetActive(true);
        yield return new WaitForSeconds(2f);
        NoCashMsg.SetActive(false);
    }

    IEnumerator NewVehicleUnlock()
    {
        NewBusUnlockMsg.SetActive(true);
        yield return new WaitForSeconds(2f);
        NewBusUnlockMsg.SetActive(false);
    }

    public void MoreGames()
    {
        Application.OpenURL("https://play.google.com/store/apps/developer?id=Sample+Studio");
    }

    /// <summary>
    /// The number saved here is the Level key that GamePlay.UnlockLevels reads to unlock the
    /// following level.
    /// </summary>
    public void OnLevelClick(int level)
    {
        PlayerPrefs.SetInt("Level", level);
        StartCoroutine("Loading");

    }

    /// <summary>
    /// Switches to the loading panel just before the GamePlay scene is requested.
    /// </summary>
    IEnumerator Loading()
    {
        LevelsPanel.SetActive(false);
        LoadingPanel.SetActive(true);
        Application.LoadLevel("GamePlay");
        yield break;
    }

    public void RateUs()
    {
        Application.OpenURL("market://details?id=com.samplestudio.busdrivinghillclimb");
    }
    
    /// <summary>
    /// Button i stands for level i+2, so LevelButton[0] is level two, and the array needs at least
    /// 14 entries. A key that was never set reads as an empty string, so its button keeps the state
    /// it has in the scene.
    /// </summary>
    public void CheckLevelsStatus()
    {
        if (PlayerPrefs.GetString("LevelTwoUnL").Equals("T"))
        {
            LevelButton[0].enabled = true;
            LevelButton[0].gameObject.GetComponent<Image>().sprite = UnlockBg;
        }
        if (PlayerPrefs.GetString("LevelThreeUnL").Equals("T"))
        {
            LevelButton[1].enabled = true;
            LevelButton[1].gameObject.GetComponent<Image>().sprite = UnlockBg;
        }
        if (PlayerPrefs.GetString("LevelFourUnL").Equals("T"))
        {
            LevelButton[2].enabled = true;
            LevelButton[2].gameObject.GetComponent<Image>().sprite = UnlockBg;
        }
        if (PlayerPrefs.GetString("LevelFiveUnL").Equals("T"))
        {
            LevelButton[3].enabled = true;
            LevelButton[3].gameObject.GetComponent<Image>().sprite = UnlockBg;
        }
        if (PlayerPrefs.GetString("LevelSixUnL").Equals("T"))
        {
            LevelButton[4].enabled = true;
            LevelButton[4].gameObject.GetComponent<Image>().sprite = UnlockBg;
        }
        if (PlayerPrefs.GetString("LevelSevenUnL").Equals("T"))
        {
            LevelButton[5].enabled = true;
            LevelButton[5].gameObject.GetComponent<Image>().sprite = UnlockBg;
        }
        if (PlayerPrefs.GetString("LevelEightUnL").Equals("T"))
        {
            LevelButton[6].enabled = true;
            LevelButton[6].gameObject.GetComponent<Image>().sprite = UnlockBg;
        }
        if (PlayerPrefs.GetString("LevelNineUnL").Equals("T"))
        {
            LevelButton[7].enabled = true;
            LevelButton[7].gameObject.GetComponent<Image>().sprite = UnlockBg;
        }
        if (PlayerPrefs.GetString("LevelTenUnL").Equals("T"))
        {
            LevelButton[8].enabled = true;
            LevelButton[8].gameObject.GetComponent<Image>().sprite = UnlockBg;
        }
        if (PlayerPrefs.GetString("LevelElevenUnL").Equals("T"))
        {
            LevelButton[9].enabled = true;
            LevelButton[9].gameObject.GetComponent<Image>().sprite = UnlockBg;
        }
        if (PlayerPrefs.GetString("LevelTwelveUnL").Equals("T"))
        {
            LevelButton[10].enabled = true;
            LevelButton[10].gameObject.GetComponent<Image>().sprite = UnlockBg;
        }
        if (PlayerPrefs.GetString("LevelThirteenUnL").Equals("T"))
        {
            LevelButton[11].enabled = true;
            LevelButton[11].gameObject.GetComponent<Image>().sprite = UnlockBg;
        }
        if (PlayerPrefs.GetString("LevelFourteenUnL").Equals("T"))
        {
            LevelButton[12].enabled = true;
            LevelButton[12].gameObject.GetComponent<Image>().sprite = UnlockBg;
        }
        if (PlayerPrefs.GetString("LevelFifteenUnL").Equals("T"))
        {
            LevelButton[13].enabled = true;
            LevelButton[13].gameObject.GetComponent<Image>().sprite = UnlockBg;
        }
    }
}
