/*
 * Runs a car showroom and shop screen. It shows one car from Cars at a time and fills the name,
 * price, speed and stat sliders from that car's RCC_CarControllerV3. The player spends a score
 * kept in the PlayerPrefs key Score on cars and bullets. Each car's ownership is stored in
 * PlayerPrefs under the car object's name, where 1 means owned, and Next and Prev read that flag
 * to show either Buy or Play. Buy opens a confirmation that Buy_Yes or Buy_No closes, and a
 * shortfall opens NotEnough, where a video bonus can add to the score.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.Advertisements;

public class InAppPurchase : MonoBehaviour
{
    /// <summary>
    /// Cars are shown in this order and Next and Prev wrap over its length, so every element needs
    /// an item carrying an RCC_CarControllerV3.
    /// </summary>
    public IAP[] Cars = new IAP[2];
    [Header("GUI")]
    [SpaceAttribute(10)]
    public GameObject BuyButton;
    public GameObject PlayButton;
    public GameObject price_pnl;
    public GameObject BuyCanvas;
    public GameObject NotEnough;
    public GameObject In_AppPurchasePnl;
    public Text Text_Cash;
    public Text bulletIncTxt;
    public Text nameTxt;
    public Text priceTxt;
    public Text speedTxt;

    /// <summary>
    /// Added to the stored score each time ifVideoWatched runs.
    /// </summary>
    public int VidoeWatchBonus = 500;
    public RCC_Camera playerCam;
    public RCC_CustomizerExample playerCustomize;
    public string levelToLoad = "MainScene";
    public AudioClip Sound_Touch;
    public AudioClip Sound_PickUp;
    public AudioClip inAppSound;
    private AudioSource audioSource;
    AudioSource[] allAudioSources;

    public Button volumeBtn;
    public Sprite[] volImg;

    public Button Tilt_btn, Steering_btn, Menul_btn;

    private RCC_Settings RCCSettingsInstance;

    /// <summary>
    /// Caches RCC_Settings.Instance on first read, so the three steering methods all work on the
    /// same settings object.
    /// </summary>
    private RCC_Settings RCCSettings
    {
        get
        {
            if (RCCSettingsInstance == null)
                RCCSettingsInstance = RCC_Settings.Instance;

            return RCCSettingsInstance;
        }
    }

    int PlayerPurchased;

    [System.Serializable]
    public class IAP
    {
        public GameObject item;
        public string name;
        public int price;
        public string speed;
    }
    public GameObject[] SelectedIcon = new GameObject[4];
    /// <summary>
    /// totalScore mirrors the Score key and is reloaded before each spend, and bullets counts
    /// purchases made since Start.
    /// </summary>
    int CarsIndex, totalScore, bullets, bulletPrice;
    public Slider speedOfCar, BrakeOfCar, AccelerationOfCar, TorqueOfCar;
    GameObject camera;
    void Awake()
    {
        // Looked up in Awake so that PlaySound has a position to play clips at from the first
        // button press.
        camera = GameObject.FindWithTag("MainCamera");
    }

    void Start()
    {   
        Time.timeScale = 1;
        bullets = 0;
        CarsIndex = 0;
        bulletPrice = 250;
        // Only car 0 is activated here, and Next and Prev hide only the car they leave, so the
        // other items stay as the scene sets them.
        Cars[CarsIndex].item.SetActive(true);
        playerCam.SetPlayerCar(Cars[CarsIndex].item);
        nameTxt.text = Cars[CarsIndex].name;
        priceTxt.text = Cars[CarsIndex].price.ToString();
        speedTxt.text = Cars[CarsIndex].item.GetComponent<RCC_CarControllerV3>().maxspeed.ToString() + " km/h";
        speedOfCar.value = Cars[CarsIndex].item.GetComponent<RCC_CarControllerV3>().maxspeed;
        BrakeOfCar.value = Cars[CarsIndex].item.GetComponent<RCC_CarControllerV3>().brakeTorque;
        TorqueOfCar.value = Cars[CarsIndex].item.GetComponent<RCC_CarControllerV3>().engineTorque;
        AccelerationOfCar.value = Cars[CarsIndex].item.GetComponent<RCC_CarControllerV3>().maxEngineRPM;
        // Storing the index now keeps the default car chosen even if the player never browses.
        PlayerPrefs.SetInt("CarIndex", CarsIndex);
        totalScore = PlayerPrefs.GetInt("Score");
        Text_Cash.text = totalScore.ToString();
        // Marks the first car as owned so it never needs buying; this is the same flag that Next,
        // Prev and Buy_Yes use.
        PlayerPrefs.SetInt(Cars[0].item.name, 1);              
    }
    void Update()
    {
        // Set again every frame, which keeps the screen in landscape right.
        Screen.orientation = ScreenOrientation.LandscapeRight;
    }
    public void PlaySound()
    {
        AudioSource.PlayClipAtPoint(Sound_Touch, camera.transform.position);
    }
    public void Next()
    {
        PlaySound();
        Cars[CarsIndex].item.SetActive(false);

        // Wraps forward: with two cars, index 1 becomes 2, which is above Length - 1 = 1, so the
        // index returns to 0.
        CarsIndex++;
        if (CarsIndex > Cars.Length - 1)
            CarsIndex = 0;

        Cars[CarsIndex].item.SetActive(true);
        playerCam.SetPlayerCar(Cars[CarsIndex].item);
        playerCustomize.CarChange(Cars[CarsIndex].item);
        nameTxt.text = Cars[CarsIndex].name;
        priceTxt.text = Cars[CarsIndex].price.ToString();

        // A key that was never set reads as 0, so a car not yet bought shows Buy and the price
        // panel instead of Play.
        if (PlayerPrefs.GetInt(Cars[CarsIndex].item.name) == 0)
        {
            BuyButton.SetActive(true);
            price_pnl.SetActive(true);
            PlayButton.SetActive(false);
        }
        else
        {
            BuyButton.SetActive(false);
            price_pnl.SetActive(false);
            PlayButton.SetActive(true);
        }
        speedTxt.text = Cars[CarsIndex].item.GetComponent<RCC_CarControllerV3>().maxspeed.ToString() + " km/h";
        speedOfCar.value = Cars[CarsIndex].item.GetComponent<RCC_CarControllerV3>().maxspeed;
        BrakeOfCar.value = Cars[CarsIndex].item.GetComponent<RCC_CarControllerV3>().brakeTorque;
        TorqueOfCar.value = Cars[CarsIndex].item.GetComponent<RCC_CarControllerV3>().engineTorque;
        AccelerationOfCar.value = Cars[CarsIndex].item.GetComponent<RCC_CarControllerV3>().maxEngineRPM;
    }
    public void Prev()
    {
        PlaySound();
        Cars[CarsIndex].item.SetActive(false);

        // Wraps backward: from 0 the index becomes -1 and is reset to the last car, Length - 1.
        CarsIndex--;
        if (CarsIndex < 0)
            CarsIndex = Cars.Length - 1;

        Cars[CarsIndex].item.SetActive(true);
        playerCam.SetPlayerCar(Cars[CarsIndex].item);
        playerCustomize.CarChange(Cars[CarsIndex].item);
        nameTxt.text = Cars[CarsIndex].name;
        priceTxt.text = Cars[CarsIndex].price.ToString();
        if (PlayerPrefs.GetInt(Cars[CarsIndex].item.name) == 0)
        {
            BuyButton.SetActive(true);
            PlayButton.SetActive(false);
        }
        else
        {
            BuyButton.SetActive(false);
            PlayButton.SetActive(true);
        }

        speedTxt.text = Cars[CarsIndex].item.GetComponent<RCC_CarControllerV3>().maxspeed.ToString()+ " km/h";
        speedOfCar.value = Cars[CarsIndex].item.GetComponent<RCC_CarControllerV3>().maxspeed;
        BrakeOfCar.value = Cars[CarsIndex].item.GetComponent<RCC_CarControllerV3>().brakeTorque;
        TorqueOfCar.value = Cars[CarsIndex].item.GetComponent<RCC_CarControllerV3>().engineTorque;
        AccelerationOfCar.value = Cars[CarsIndex].item.GetComponent<RCC_CarControllerV3>().maxEngineRPM;
    }
    public void Buy()
    {
        PlaySound();
        // This only opens the confirmation, and no score is taken until Buy_Yes. For example, a
        // score of 400 against a price of 1000 opens NotEnough.
        if (totalScore >= Cars[CarsIndex].price)
        {
            BuyCanvas.SetActive(true);
            BuyButton.SetActive(false);
            price_pnl.SetActive(false);
        }
        else if (totalScore < Cars[CarsIndex].price)
        {
            NotEnough.SetActive(true);
        }
    }
    public void Buy_Yes()
    {
        PlaySound();
        // Reads Score again because BulletIncrease changes the stored score without updating
        // totalScore.
        totalScore = PlayerPrefs.GetInt("Score");
        print(Cars[CarsIndex].price);
        // For example, a score of 1500 and a price of 1000 leaves 500, which is stored and shown.
        PlayerPrefs.SetInt("Score", totalScore - Cars[CarsIndex].price);
        totalScore = PlayerPrefs.GetInt("Score");
        Text_Cash.text = "" + totalScore;
        BuyCanvas.SetActive(false);
        // Sets the ownership flag, so later visits to this car through Next or Prev show Play.
        PlayerPrefs.SetInt(Cars[CarsIndex].item.name, 1);
    }
    public void Buy_No()
    {
        PlaySound();
        BuyCanvas.SetActive(false);
        BuyButton.SetActive(true);
        price_pnl.SetActive(true);
    }
    public void WatchVideo_Yes()
    {
        PlaySound();
        ifVideoWatched();
    }
    public void WatchVideo_Cancel()
    {
        PlaySound();
        NotEnough.SetActive(false);
    }
    public void PlayLevel()
    {
        // LoadScene only schedules the load, so the CarIndex write after it still runs in this
        // scene.
        ConsoliAds.Instance.ShowRewardedVideo(0);
        PlaySound();
        SceneManager.LoadScene("LevelSelection");
        PlayerPrefs.SetInt("CarIndex", CarsIndex);
    }
    public void triggerAudio()
    {
        // Toggles the global listener volume between 0 and 1. volImg[0] is shown when muted and
        // volImg[1] when sound is on, so volImg needs two sprites.
        if (AudioListener.volume > 0)
        {
            AudioListener.volume = 0f;
            volumeBtn.GetComponent<Image>().sprite = volImg[0];
        }
        else
        {
            AudioListener.volume = 1f;
            volumeBtn.GetComponent<Image>().sprite = volImg[1];
        }
    }
    public void StopAllAudio()
    {
        // Stops every active AudioSource it finds but leaves the listener volume and the mute
        // sprite unchanged.
        allAudioSources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
        foreach (AudioSource audioS in allAudioSources)
        {
            audioS.Stop();
        }
    }
    public void HomeButton()
    {
        PlaySound();
        SceneManager.LoadScene("MainMenu");
    }
    public void QuitGame()
    {
        Application.Quit();
    }
    public void ifVideoWatched()
    {
        totalScore = PlayerPrefs.GetInt("Score");
        // With 300 stored and the default bonus of 500, Score becomes 800.
        PlayerPrefs.SetInt("Score", totalScore + VidoeWatchBonus);
        totalScore = PlayerPrefs.GetInt("Score");
        Text_Cash.text = "" + totalScore;
        NotEnough.SetActive(false);
    }
    public void ifVideoNotWatched()
    {
        NotEnough.SetActive(false);
    }
    public void BulletIncrease(int bullet)
    {
        // Each call costs a flat 250 whatever bullet adds. For example, with a Score of 600 and
        // bullet 10, bullets becomes 10 and Score becomes 350. BoughtBullets counts only purchases
        // since Start, because bullets is reset there.
        if (PlayerPrefs.GetInt("Score") >= bulletPrice)
        {
            PlaySound();
            bullets = bullets + bullet;
            bulletIncTxt.text = bullets.ToString();
            PlayerPrefs.SetInt("BoughtBullets", bullets);
            int total = PlayerPrefs.GetInt("Score") - bulletPrice;
            PlayerPrefs.SetInt("Score", total);
            Text_Cash.text = total.ToString();
            
        }
        else if (PlayerPrefs.GetInt("Score") < bulletPrice)
        {
            PlaySound();
            print("You Have Not Enough Money");
            NotEnough.SetActive(true);
        }
    }
    public void UpdateCarShowStatus()
    {
        // Unlike Next and Prev, this writes the speed without the km/h suffix.
        speedTxt.text = Cars[CarsIndex].item.GetComponent<RCC_CarControllerV3>().maxspeed.ToString();
    }
    public void rateUrl()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.veldalix.luxurycar.driftracing");
    }
    public void Tilt()
    {
        // Tilt, Stearing and Buttons each set both steering flags so only one mode is on; Buttons
        // clears both. Each also disables only the button for the mode it picks.
        RCCSettings.useAccelerometerForSteering = true;
        RCCSettings.useSteeringWheelForSteering = false;
        Tilt_btn.interactable = false;
        Steering_btn.interactable = true;
        Menul_btn.interactable = true;


    }

    public void Stearing()
    {
        RCCSettings.useAccelerometerForSteering = false;
        RCCSettings.useSteeringWheelForSteering = true;
        Tilt_btn.interactable = true;
        Steering_btn.interactable = false;
        Menul_btn.interactable = true;

    }

    public void Buttons()
    {
        RCCSettings.useAccelerometerForSteering = false;
        RCCSettings.useSteeringWheelForSteering = false;
        Tilt_btn.interactable = true;
        Steering_btn.interactable = true;
        Menul_btn.interactable = false;
    }
	

}
