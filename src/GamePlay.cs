/*
 * Runs a level from the bus object: it gathers the level's passengers, reacts to the trigger zones
 * the bus stays in, and ends the level once. Holding in a PickPoint zone fills a progress image;
 * when the image is full, the bus snaps to the point and each passenger's PassengerMove is
 * enabled. Those passengers raise the shared seated count, and the last one calls
 * ActiveBusControls, which turns on the DropPoint. Filling the image there pays cash, unlocks the
 * next level and pauses time, while touching Water fails the level instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GamePlay : MonoBehaviour
{
    PlayUI playUI;
    public Image parkingImage;
    public GameObject doors;
    public GameObject[] passengers;
    public GameObject passengersObject;
    /// <summary>
    /// Static so each PassengerMove can compare against them; Start resets both because static
    /// values survive a scene reload.
    /// </summary>
    public static int passengersCount;
    public static int passengersSitCount;
    public GameObject levelFailPanel,levelCompletePanel,playPanel;
    /// <summary>
    /// Set by the first fail or finish, so later physics steps in the same zone don't repeat the
    /// ending, the cash award or the ad.
    /// </summary>
    bool isGameOver;
    public Text cashText;
    int cashEarned;
    int totalCash;


    void Start()
    {
        passengersCount = 0;
        passengersSitCount = 0;
        playUI = FindObjectOfType<PlayUI>();
        GetAllPassengers();
    }

    void GetAllPassengers()
    {
        // getWhichLevel is 1-based, so level 3 reads levels[2]; the direct children of that
        // level's Passengers child are taken as the passengers.
        passengersObject = playUI.levels[PlayUI.getWhichLevel - 1].transform.Find("Passengers").gameObject;
        passengersCount = passengersObject.transform.childCount;
        Debug.Log(passengersCount);
        passengers = new GameObject[passengersCount];
        for (int i = 0; i < passengersCount; i++)
        {
            passengers[i] = passengersObject.transform.GetChild(i).gameObject;
        }
    }

    /// <summary>
    /// Called on every physics step while the bus overlaps a trigger, so about 100 steps of 0.01
    /// fill the image.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.CompareTag("PickPoint"))
        {
            parkingImage.gameObject.SetActive(true);

            // Image keeps fillAmount within 0..1, so the 0.01 steps always end at exactly 1.
            if (parkingImage.fillAmount == 1)
            {
                PickPassengers();
                parkingImage.gameObject.SetActive(false);
                transform.position = other.transform.position;
                transform.rotation = other.transform.rotation;
                Destroy(other.gameObject);
                parkingImage.fillAmount = 0f;
            }

            // The fill check runs before this increment, so the step that brings the fill to 1
            // acts only on the following step.
            parkingImage.fillAmount += 0.01f;
        }

        if (other.gameObject.CompareTag("Water"))
        {
            if (!isGameOver)
            {
                playPanel.SetActive(false);
                levelFailPanel.SetActive(true);
                isGameOver = true;
                AdsManager.Instance.ShowUnityAdmobOrCB();
                // A time scale of 0 halts physics and scaled timers until Loading or MainMenu sets
                // it back to 1.
                Time.timeScale = 0f;
            }
        }

        if (other.gameObject.CompareTag("DropPoint"))
        {
            parkingImage.gameObject.SetActive(true);

            if (parkingImage.fillAmount == 1)
            {
                if (!isGameOver)
                {
                    playPanel.SetActive(false);
                    levelCompletePanel.SetActive(true);
                    // Pays ten per unit of playUI.time: a time of 45 earns 450, which is added to
                    // the saved TotalCash.
                    cashEarned = playUI.time * 10;
                    cashText.text = cashEarned.ToString();
                    totalCash = PlayerPrefs.GetInt("TotalCash");
                    PlayerPrefs.SetInt("TotalCash",totalCash + cashEarned);
                    UnlockLevels();
                    isGameOver = true;
                    AdsManager.Instance.ShowAdmobInterstitialCBOrUnity();
                    Time.timeScale = 0f;
                }
            }

            parkingImage.fillAmount += 0.01f;
        }
        
    }

    /// <summary>
    /// Leaving a zone drops the partial fill, so the bus must stay inside until the image fills in
    /// a single stay.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("PickPoint"))
        {
            parkingImage.fillAmount = 0f;
        }

        if (other.gameObject.CompareTag("DropPoint"))
        {
            parkingImage.fillAmount = 0f;
        }
    }


    void PickPassengers()
    {
        // Kinematic keeps physics from moving the bus while passengers board; ActiveBusControls
        // clears it.
        GetComponent<Rigidbody>().isKinematic = true;
        doors.GetComponent<Animator>().SetBool("DoorOpen", true);
        for (int i = 0; i < passengersCount; i++)
        {
            passengers[i].GetComponent<Animator>().SetBool("Walk", true);
            passengers[i].GetComponent<PassengerMove>().enabled = true;
        }
    }

    public void ActiveBusControls()
    {
        doors.GetComponent<Animator>().SetBool("DoorOpen", false);
        GetComponent<Rigidbody>().isKinematic = false;
        // The DropPoint turns on only here, so the level can't be finished before all passengers
        // are seated.
        playUI.levels[PlayUI.getWhichLevel - 1].transform.Find("DropPoint").gameObject.SetActive(true);
    }


    /// <summary>
    /// A stored Level n, from 1 to 14, sets level n+1's key to T for MainMenu.CheckLevelsStatus to
    /// read. The Level key comes from the level menu, and any other value writes nothing.
    /// </summary>
    public void UnlockLevels()
    {
        if (PlayerPrefs.GetInt("Level") == 1)
        {
            PlayerPrefs.SetString("LevelTwoUnL","T");
        }
        else if (PlayerPrefs.GetInt("Level") == 2)
        {
            PlayerPrefs.SetString("LevelThreeUnL","T");
        }
        else if (PlayerPrefs.GetInt("Level") == 3)
        {
            PlayerPrefs.SetString("LevelFourUnL","T");
        }
        else if (PlayerPrefs.GetInt("Level") == 4)
        {
            PlayerPrefs.SetString("LevelFiveUnL","T");
        }
        else if (PlayerPrefs.GetInt("Level") == 5)
        {
            PlayerPrefs.SetString("LevelSixUnL","T");
        }
        else if (PlayerPrefs.GetInt("Level") == 6)
        {
            PlayerPrefs.SetString("LevelSevenUnL","T");
        }
        else if (PlayerPrefs.GetInt("Level") == 7)
        {
            PlayerPrefs.SetString("LevelEightUnL","T");
        }
        else if (PlayerPrefs.GetInt("Level") == 8)
        {
            PlayerPrefs.SetString("LevelNineUnL","T");
        }
        else if (PlayerPrefs.GetInt("Level") == 9)
        {
            PlayerPrefs.SetString("LevelTenUnL","T");
        }
        else if (PlayerPrefs.GetInt("Level") == 10)
        {
            PlayerPrefs.SetString("LevelElevenUnL","T");
        }
        else if (PlayerPrefs.GetInt("Level") == 11)
        {
            PlayerPrefs.SetString("LevelTwelveUnL","T");
        }
        else if (PlayerPrefs.GetInt("Level") == 12)
        {
            PlayerPrefs.SetString("LevelThirteenUnL","T");
        }
        else if (PlayerPrefs.GetInt("Level") == 13)
        {
            PlayerPrefs.SetString("LevelFourteenUnL","T");
        }
        else if (PlayerPrefs.GetInt("Level") == 14)
        {
            PlayerPrefs.SetString("LevelFifteenUnL","T");
        }

    }


}
