/*
 * Runs the gameplay scene's HUD and session for a bus level. Awake reads the level and bus numbers
 * saved in PlayerPrefs, then turns on that level's object, terrain textures, skybox and weather,
 * and starts a countdown. It places the chosen bus at the level's spawn point. UI button handlers
 * toggle wipers, headlights, camera, steering mode and gear on that bus, and pause, resume or
 * leave the scene. The static flags and numbers stay set across scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayUI : MonoBehaviour
{
    //Skys
    public Material DesertSky, SnowSky, GrassSky;

    //Panels
    public GameObject PlayPanel, PausePanel, Bus1, Bus2, LevelFailPanel;

    public Light DirLight;
    private int CurrentLevel;

    public Text TimeText;
    public int time;

    public Terrain trn;
    public Texture2D[] SnowTextures, DesertTextures, GrassTextures;
    public static bool IsNextLevelButtonClick, IsHomeClick;
    public static int getWhichBus, getWhichLevel;


    public GameObject[] levels;
    public GameObject bus1Viper, bus2Viper, bus1HeadLights, bus2HeadLights;
    public GameObject tpsCamera, bus1FpsCamera, bus2FpsCamera;
    public GameObject rain1, rain2, snow1, snow2;
    public GameObject pointer;
    public GameObject bus1RainSprite, bus2RainSprite;
    bool isViperOn, isheadLightsOn, isCameraClick, isSteeringWheel;

    public Button viperButton, headLightsButton, driveButton, reverseButton, changeControl;
    public Sprite driveGlow, reverseGlow, driveSimple, reverseSimple, arrow, steeringWheel;
    int min, sec;
    float tempAlphaValue;

    SpriteRenderer rainSprite;
    Coroutine rainSpriteEffect;

    /// <summary>
    /// Time.timeScale and static fields keep their values across scene loads, so a scene left while
    /// paused or failed (timeScale 0) would otherwise start frozen, with old flags. SetLevel must
    /// run before SetBus and SetPointer because both read getWhichLevel.
    /// </summary>
    void Awake()
    {
        Time.timeScale = 1.0f;
        getWhichBus = 0;
        getWhichLevel = 0;
        IsNextLevelButtonClick = false;
        IsHomeClick = false;
        SetLevel();
        SetBus();
        SetPointer();
        RCC.SetMobileController(RCC_Settings.MobileController.TouchScreen);
        AdsManager.Instance.GetComponent<AudioSource>().volume = 0.5f;
    }

    void SetLevel()
    {
        // The saved level is 1-based and indexes levels[level - 1]. The same object's first child
        // is the bus spawn point used in SetBus.
        getWhichLevel = PlayerPrefs.GetInt("Level");
        levels[getWhichLevel - 1].SetActive(true);
        SetWeather(getWhichLevel);

        // Seconds allowed per level. Every level from 1 to 15 gets a value here; any other number
        // keeps the time set in the inspector.
        if (getWhichLevel == 1 || getWhichLevel == 2 || getWhichLevel == 4 || getWhichLevel == 8)
        {
            time = 180;
        }
        
		else if (getWhichLevel == 3 || getWhichLevel == 6 || getWhichLevel == 7 || getWhichLevel == 10 || getWhichLevel == 13 || getWhichLevel == 15)
        {
            time = 160;
        }
		
		else if (getWhichLevel == 5)
        {
            time = 220;
        }
		
		else if (getWhichLevel == 9)
        {
            time = 280;
        }
		
		else if (getWhichLevel == 11 || getWhichLevel == 14)
        {
            time = 260;
        }
		
		else if (getWhichLevel == 12)
        {
            time = 150;
        }
        StartCoroutine("TimeLeft");
    }

    /// <summary>
    /// The pointer appears only on level 1. The hide is scheduled for every level, and Invoke's 5
    /// seconds are scaled time, so a pause delays it.
    /// </summary>
    void SetPointer()
    {
        if (getWhichLevel == 1)
        {
            pointer.SetActive(true);
        }
        Invoke("DisablePointer", 5);
    }

    void SetBus()
    {
        // Only bus 1 or 2 is activated and placed. Any other saved value leaves rainSprite null,
        // which the wiper fades then use.
        getWhichBus = PlayerPrefs.GetInt("Bus");
        if (getWhichBus == 1)
        {
            Bus1.SetActive(true);
            Bus1.transform.position = levels[getWhichLevel - 1].transform.GetChild(0).position;
            Bus1.transform.rotation = levels[getWhichLevel - 1].transform.GetChild(0).rotation;
            // NGear puts the bus in neutral at spawn; ChangeGear clears it on the first drive or
            // reverse press.
            Bus1.GetComponent<RCC_CarControllerV3>().NGear = true;
            rainSprite = bus1RainSprite.GetComponent<SpriteRenderer>();
        }
        else if (getWhichBus == 2)
        {
            Bus2.SetActive(true);
            Bus2.transform.position = levels[getWhichLevel - 1].transform.GetChild(0).position;
            Bus2.transform.rotation = levels[getWhichLevel - 1].transform.GetChild(0).rotation;
            Bus2.GetComponent<RCC_CarControllerV3>().NGear = true;
            rainSprite = bus2RainSprite.GetComponent<SpriteRenderer>();
        }
    }

    /// <summary>
    /// Levels follow a cycle of four: level % 4 == 1 is grass, 2 is desert, 3 is snow and 0 is
    /// rainy grass at night. For example, 11 gives snow and 12 gives rain. The first test is a
    /// separate if, but its levels fail every later test, so only one branch runs.
    /// </summary>
    private void SetWeather(int level)
    {
        if (level == 1 || level == 5 || level == 9 || level == 13)
        {
            SplatPrototype[] textureSplats = new SplatPrototype[GrassTextures.Length];
            for (int j = 0; j < GrassTextures.Length; j++)
            {
                textureSplats[j] = new SplatPrototype();
                textureSplats[j].texture = GrassTextures[j];
            }
            trn.terrainData.splatPrototypes = textureSplats;
            RenderSettings.skybox = GrassSky;
        }
        if (level == 2 || level == 6 || level == 10 || level == 14)
        {
            SplatPrototype[] textureSplats = new SplatPrototype[DesertTextures.Length];
            for (int j = 0; j < DesertTextures.Length; j++)
            {
                textureSplats[j] = new SplatPrototype();
                textureSplats[j].texture = DesertTextures[j];
            }
            trn.terrainData.splatPrototypes = textureSplats;
            RenderSettings.skybox = DesertSky;

        }
        else if (level == 3 || level == 7 || level == 11 || level == 15)
        {
            SplatPrototype[] textureSplats = new SplatPrototype[SnowTextures.Length];
            for (int j = 0; j < SnowTextures.Length; j++)
            {
                textureSplats[j] = new SplatPrototype();
                textureSplats[j].texture = SnowTextures[j];
            }
            trn.terrainData.splatPrototypes = textureSplats;
            RenderSettings.skybox = SnowSky;
            snow1.SetActive(true);
            snow2.SetActive(true);
        }
        else if (level == 4 || level == 8 || level == 12)
        {
            SplatPrototype[] textureSplats = new SplatPrototype[GrassTextures.Length];
            for (int j = 0; j < GrassTextures.Length; j++)
            {
                textureSplats[j] = new SplatPrototype();
                textureSplats[j].texture = GrassTextures[j];
            }
            trn.terrainData.splatPrototypes = textureSplats;
            RenderSettings.skybox = GrassSky;
            // The dim light and rain loop make the night-rain look. Both buses' rain sprites are
            // enabled, since only one bus is active.
            DirLight.intensity = 0.3f;
            DirLight.GetComponent<AudioSource>().Play();
            rain1.SetActive(true);
            rain2.SetActive(true);
            bus1RainSprite.SetActive(true);
            bus2RainSprite.SetActive(true);
        }
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so pausing (timeScale 0) stops the countdown. Example: time
    /// 180 drops to 179, min = 2, sec = 59, shown as "02:59".
    /// </summary>
    IEnumerator TimeLeft()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            time--;
            min = Mathf.FloorToInt(time / 60f);
            sec = Mathf.FloorToInt(time - (min * 60));
            TimeText.text = string.Format("{00:00}:{01:00}", min, sec);
            // Once time reaches 0, timeScale is 0, so the loop waits forever and the fail panel
            // and ad are triggered once.
            if (time == 0)
            {
                PlayPanel.SetActive(false);
                LevelFailPanel.SetActive(true);
                AdsManager.Instance.ShowUnityAdmobOrCB();
                Time.timeScale = 0.0f;
            }
        }
    }

    void DisablePointer()
    {
        pointer.SetActive(false);
    }

    /// <summary>
    /// g is the button index: 0 shifts the active bus to gear 0 (drive) and 1 to gear -1 (reverse).
    /// The button sprites are swapped so the chosen gear glows.
    /// </summary>
    public void ChangeGear(int g)
    {
        (getWhichBus == 2 ? Bus2 : Bus1).GetComponent<RCC_CarControllerV3>().semiAutomaticGear = true;
        if (g == 0)
        {
            driveButton.image.sprite = driveGlow;
            reverseButton.image.sprite = reverseSimple;
            if (getWhichBus == 1)
            {
                Bus1.GetComponent<RCC_CarControllerV3>().StartCoroutine("ChangeGear", 0);
                Bus1.GetComponent<RCC_CarControllerV3>().NGear = false;
            }
            else if (getWhichBus == 2)
            {
                Bus2.GetComponent<RCC_CarControllerV3>().StartCoroutine("ChangeGear", 0);
                Bus2.GetComponent<RCC_CarControllerV3>().NGear = false;
            }
        }
        else if (g == 1)
        {
            driveButton.image.sprite = driveSimple;
            reverseButton.image.sprite = reverseGlow;
            if (getWhichBus == 1)
            {
                Bus1.GetComponent<RCC_CarControllerV3>().StartCoroutine("ChangeGear", -1);
                Bus1.GetComponent<RCC_CarControllerV3>().NGear = false;
            }
            else if (getWhichBus == 2)
            {
                Bus2.GetComponent<RCC_CarControllerV3>().StartCoroutine("ChangeGear", -1);
                Bus2.GetComponent<RCC_CarControllerV3>().NGear = false;
            }
        }
    }

    /// <summary>
    /// Wipers and headlights are switched on both buses, since only one is active. The Glow child
    /// is found on the button the EventSystem holds as selected, which is the one just clicked.
    /// </summary>
    public void OnViperClick()
    {
        if (!isViperOn)
        {
            bus1Viper.GetComponent<Animator>().SetBool("ViperOn", true);
            bus2Viper.GetComponent<Animator>().SetBool("ViperOn", true);
            EventSystem.current.currentSelectedGameObject.transform.Find("Glow").gameObject.SetActive(true);
            isViperOn = true;

            // Any running fade is stopped first, so two coroutines never change the same sprite's
            // alpha at once.
            if (rainSpriteEffect != null) StopCoroutine(rainSpriteEffect);
            rainSpriteEffect = StartCoroutine(RainSpriteOffEffect(rainSprite));
        }
        else
        {
            bus1Viper.GetComponent<Animator>().SetBool("ViperOn", false);
            bus2Viper.GetComponent<Animator>().SetBool("ViperOn", false);
            EventSystem.current.currentSelectedGameObject.transform.Find("Glow").gameObject.SetActive(false);
            isViperOn = false;
            if (rainSpriteEffect != null) StopCoroutine(rainSpriteEffect);
            rainSpriteEffect = StartCoroutine(RainSpriteOnEffect(rainSprite));
        }
    }

    /// <summary>
    /// Every 0.2 scaled seconds alpha drops by 0.15. tempAlphaValue holds the alpha read before
    /// each drop, so the loop ends only after a read at or below zero. From 1.0, that takes eight
    /// steps, and the last one sets the alpha to -0.2.
    /// </summary>
    IEnumerator RainSpriteOffEffect(SpriteRenderer busRainSprite)
    {
        tempAlphaValue = busRainSprite.color.a;
        while (tempAlphaValue > 0f)
        {
            yield return new WaitForSeconds(0.2f);
            tempAlphaValue = busRainSprite.color.a;
            busRainSprite.color = new Color(1, 1, 1, tempAlphaValue - 0.15f);
            Debug.Log("Off");
            Debug.Log(tempAlphaValue);
        }
    }

    /// <summary>
    /// The reverse fade adds 0.1 per 0.2 seconds and ends once the alpha read before a step is at
    /// least 1.5. Color is reset to white each step, so only alpha changes.
    /// </summary>
    IEnumerator RainSpriteOnEffect(SpriteRenderer busRainSprite)
    {
        tempAlphaValue = busRainSprite.color.a;

        while (tempAlphaValue < 1.5f)
        {
            
            yield return new WaitForSeconds(0.2f);
            tempAlphaValue = busRainSprite.color.a;
            busRainSprite.color = new Color(1, 1, 1, tempAlphaValue + 0.1f);
            Debug.Log("On");
            Debug.Log(tempAlphaValue);
        }
    }

    public void OnHeadLightsClick()
    {
        if (!isheadLightsOn)
        {
            bus1HeadLights.SetActive(true);
            bus2HeadLights.SetActive(true);
            EventSystem.current.currentSelectedGameObject.transform.Find("Glow").gameObject.SetActive(true);
            isheadLightsOn = true;
        }
        else
        {
            bus1HeadLights.SetActive(false);
            bus2HeadLights.SetActive(false);
            EventSystem.current.currentSelectedGameObject.transform.Find("Glow").gameObject.SetActive(false);
            isheadLightsOn = false;
        }
    }

    /// <summary>
    /// The flag flips between the third-person camera and both buses' first-person cameras.
    /// </summary>
    public void OnCameraClick()
    {
        if (!isCameraClick)
        {
            tpsCamera.SetActive(false);
            bus1FpsCamera.SetActive(true);
            bus2FpsCamera.SetActive(true);
            isCameraClick = true;
        }
        else
        {
            tpsCamera.SetActive(true);
            bus1FpsCamera.SetActive(false);
            bus2FpsCamera.SetActive(false);
            isCameraClick = false;
        }

    }

    /// <summary>
    /// RCC's mobile input switches between touch buttons and the steering wheel. The button shows
    /// the sprite for the mode it would switch to next.
    /// </summary>
    public void ChangeControls()
    {
        if (!isSteeringWheel)
        {
            RCC.SetMobileController(RCC_Settings.MobileController.SteeringWheel);
            isSteeringWheel = true;
            changeControl.image.sprite = arrow;
        }
        else
        {
            RCC.SetMobileController(RCC_Settings.MobileController.TouchScreen);
            changeControl.image.sprite = steeringWheel;
            isSteeringWheel = false;
        }
    }

    /// <summary>
    /// Freezing timeScale also pauses the countdown and the wiper fades, which wait in scaled time.
    /// </summary>
    public void OnPauseClick()
    {
        Time.timeScale = 0.0f;
        PlayPanel.SetActive(false);
        PausePanel.SetActive(true);
    }

    public void OnResumeClick()
    {
        Time.timeScale = 1.0f;
        PlayPanel.SetActive(true);
        PausePanel.SetActive(false);
    }

    public void OnReplay()
    {
        // Reloading GamePlay runs Awake again with the same saved level and bus.
        Application.LoadLevel("GamePlay");
    }

    public void OnHomeClick()
    {
        // The static flag survives the scene change; Awake clears it when this scene loads again.
        IsHomeClick = true;
        Application.LoadLevel("Loading");
    }

    public void OnNextLevel()
    {
        IsNextLevelButtonClick = true;
        Application.LoadLevel("MainMenu");
    }

    public void OnLevelCompleteReplay()
    {
        // Writes the level this scene started with back to the "Level" key, so the reload begins
        // with that same level.
        PlayerPrefs.SetInt("Level", getWhichLevel);
        Application.LoadLevel("GamePlay");
    }

    public void RateUs()
    {
        // Opens the app's store page through the platform's URL handler.
        Application.OpenURL("market://details?id=com.example.busgame");
    }

}
