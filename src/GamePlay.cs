/*
 * Runs one timed driving level. Awake reads the chosen level, car and handling from PlayerPrefs
 * and activates them. Start places the car, picks the mission mode through LoadLevelComponents and
 * keeps the game almost frozen behind the instruction panel until Play restores normal time. Each
 * frame Update counts the level timer down and checks the active mode's goal, calling LevelSuccess
 * when the goal is met or LevelFail when time runs out, while FixedUpdate refreshes the progress
 * counter. The mode flags, the destroy counters raised through GetValueOnCollision and gameEnd are
 * the shared state, and a success adds a time-based reward to the saved total score.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Controller for a single level scene; the attribute only sets where the component is listed in
/// the editor's Add Component menu.
/// </summary>
[AddComponentMenu("BoneCracker Games/Realistic Car Controller/AI/AI Controller")]
public class GamePlay : MonoBehaviour {
    public RCC_Camera playerCam;
    public GameObject[] PlayerCars;

    /// <summary>
    /// Filled anew on each StopAllAudio call and not used elsewhere.
    /// </summary>
    AudioSource[] allAudioSources;
    public AudioSource audioSource;
    public Button volumeBtn;
    public Sprite[] volImg;
    WaypointChacker playerWaypointChacker;
    CollisionDestroy collisionDestroy;
    /// <summary>
    /// Panels switched between the instruction, playing, pause, success and fail states.
    /// </summary>
    public GameObject RCC_Canvas, gameControls_pnl, miniMapCircle, Instruction_pnl,
        OnPlay_pnl, lvlUp_Pnl, LvlFail_pnl, Pause_pnl, hint_pnl, _Levels_pnl, fadeInOut_pnl, pause_btn;

    public Text instruction_txt, levelName_txt, totalScore_txt, rewardTxt, timerTxt, finalTime;

    public Text yourPositionOnSuccess_txt, yourPositionOnFail_txt, driftPoints_txt;

    /// <summary>
    /// One-based level number, so every lookup into _Levels uses levelNo - 1.
    /// </summary>
    public int levelNo = 1;
    public Levels[] _Levels = new Levels[2];
    /// <summary>
    /// pause is true while the game is running and false while paused, which is the reverse of what
    /// its name suggests.
    /// </summary>
    bool isSpwan = true, playerWin = true, pause = true;

    public int carIndex, carBehavior;

    public int collectedPoints;
    /// <summary>
    /// Counts of destroyed props for the three destroy modes, raised only by GetValueOnCollision.
    /// </summary>
    int streetLightPoints, fireHydrantPoints, trashBoxPoints;

    int typeOfMission;

    /// <summary>
    /// remaingTime holds a copy of the countdown from the last frame it ran, and LevelSuccess uses
    /// it for scoring.
    /// </summary>
    int temp, score, scoreValu;
    float remaingTime, resetTime;
    /// <summary>
    /// LoadLevelComponents sets exactly one mode flag, and LevelSuccess and LevelFail clear all of
    /// them, which stops both the goal checks and the HUD refresh once a level ends.
    /// </summary>
    bool isComplete, gameEnd, gameStart, longestDriftLevel, driftPointsLevel, streetLightLevel, fireHydrantLevel, trashBoxLevel, stuntLapsLevel, cityRacingLevel;

    /// <summary>
    /// Mission modes; each one selects a goal field in Levels and a mode flag.
    /// </summary>
    public enum LevelType
    {
        LongestDrift, DriftPointCollect, StreetLight, TrashBox, CityRacing, FireHydrant, StuntLaps
    };

    void Awake()
    {
        // GetInt returns 0 when the key is absent, which would make levelNo - 1 equal -1, so
        // "CurrentLevel" must hold a value from 1 up to the length of _Levels before this scene
        // loads.
        levelNo = PlayerPrefs.GetInt("CurrentLevel");

        carIndex = PlayerPrefs.GetInt("CarIndex");
        carBehavior = PlayerPrefs.GetInt("BehaviorValue");
        // Turns on only the selected level's content object.
        _Levels[levelNo - 1].levelToActivate.SetActive(true);

        PlayerCars[carIndex].SetActive(true);
    }
    void Start()
    {
        ConsoliAds.Instance.ShowInterstitial(1);

        // A value of 1 selects Racing and 2 selects Drift; any other value leaves the shared
        // RCC_Settings behavior as it was.
        if (carBehavior == 1)
        {
            RCC_Settings.Instance.behaviorType = RCC_Settings.BehaviorType.Racing;
        }

        else if (carBehavior == 2)
        {
            RCC_Settings.Instance.behaviorType = RCC_Settings.BehaviorType.Drift;
        }
        // This lookup must happen before LoadLevelComponents, because the lap modes read it there
        // to write the starting lap text.
        playerWaypointChacker = PlayerCars[carIndex].GetComponent<WaypointChacker>();
        collisionDestroy = FindObjectOfType(typeof(CollisionDestroy)) as CollisionDestroy;
        playerCam.SetPlayerCar(PlayerCars[carIndex]);
        PlayerCars[carIndex].transform.position = _Levels[levelNo - 1].playerPosition.transform.position;
        PlayerCars[carIndex].transform.rotation = _Levels[levelNo - 1].playerPosition.transform.rotation;
        playerWin = false;

        LoadLevelComponents();

        Instruction_pnl.SetActive(true);
        instruction_txt.text = _Levels[levelNo - 1].instructions;
        levelName_txt.text = _Levels[levelNo - 1].levelName;
        RCC_Canvas.SetActive(false);
        // The scale is close to zero, so the deltaTime-based countdown and the physics barely
        // advance while the instruction panel is shown; Play sets the scale back to 1.
        Time.timeScale = 0.00000001f;
    }

    void Update()
    {
        // Forces landscape orientation again on every frame.
        Screen.orientation = ScreenOrientation.LandscapeLeft;

        if (!gameEnd) {
            // The countdown runs on scaled deltaTime, so a timeScale of 0 while paused also stops
            // the timer. ConvertTimer runs before the subtraction, so the label shows the value
            // from before this frame's step.
            if (_Levels[levelNo - 1].myTimer > 0) {
                ConvertTimer ();
                _Levels [levelNo - 1].myTimer -= Time.deltaTime;
                remaingTime = _Levels [levelNo - 1].myTimer;
            } else if (_Levels [levelNo - 1].myTimer <= 0) {
                // Clamping to 0 and setting gameEnd means the fail path runs a single time.
                _Levels [levelNo - 1].myTimer = 0;
                gameEnd = true;
                LevelFail ();
            }
        }

        // Goal checks: the drift modes succeed at or above their target, and the destroy modes
        // succeed when their counter equals totalNoOfThingsToDestory exactly.
        if (PlayerCars[carIndex].GetComponent<RCC_CarControllerV3>().longestDriftPoint >= _Levels[levelNo - 1].totalLongestDriftPoint && gameEnd == false && longestDriftLevel == true)
        {
            gameEnd = true;
            LevelSuccess();
        }

        else if (PlayerCars[carIndex].GetComponent<RCC_CarControllerV3>().driftPoints >= _Levels[levelNo - 1].totalDriftPoints && gameEnd == false && driftPointsLevel == true)
        {
            gameEnd = true;
            LevelSuccess();
        }

        else if (streetLightPoints == _Levels[levelNo - 1].totalNoOfThingsToDestory && gameEnd == false && streetLightLevel == true)
        {
            gameEnd = true;
            LevelSuccess();
        }

        else if (fireHydrantPoints == _Levels[levelNo - 1].totalNoOfThingsToDestory && gameEnd == false && fireHydrantLevel == true)
        {
            gameEnd = true;
            LevelSuccess();
        }

        else if (trashBoxPoints == _Levels[levelNo - 1].totalNoOfThingsToDestory && gameEnd == false && trashBoxLevel == true)
        {
            gameEnd = true;
            LevelSuccess();
        }

        else if (playerWaypointChacker.lap == _Levels[levelNo - 1].totalLaps && stuntLapsLevel == true)
        {
            // LevelSuccess clears stuntLapsLevel, which stops FixedUpdate from updating the HUD,
            // so the final lap count is written here first.
            driftPoints_txt.text = playerWaypointChacker.lap.ToString() + "/" + _Levels[levelNo - 1].totalLaps.ToString();
            gameEnd = true;
            LevelSuccess();
        }

        else if (playerWaypointChacker.lap == _Levels[levelNo - 1].totalLaps && cityRacingLevel == true)
        {
            gameEnd = true;
            LevelSuccess();
        }

    }

    /// <summary>
    /// Refreshes the progress label at the physics rate in the form "current/target". Each branch
    /// requires both the level type and its flag, so the label stays at its last value once a level
    /// ends.
    /// </summary>
    void FixedUpdate()
    {
        if (_Levels[levelNo - 1]._Leveltype == LevelType.LongestDrift && longestDriftLevel == true)
        {
            driftPoints_txt.text = PlayerCars[carIndex].GetComponent<RCC_CarControllerV3>().longestDriftPoint.ToString() + "/" + _Levels[levelNo - 1].totalLongestDriftPoint.ToString();
        }

        else if (_Levels[levelNo - 1]._Leveltype == LevelType.DriftPointCollect && driftPointsLevel == true)
        {
            driftPoints_txt.text = PlayerCars[carIndex].GetComponent<RCC_CarControllerV3>().driftPoints.ToString() + "/" + _Levels[levelNo - 1].totalDriftPoints.ToString();
        }

        else if (_Levels[levelNo - 1]._Leveltype == LevelType.StuntLaps && stuntLapsLevel == true)
        {
            driftPoints_txt.text = playerWaypointChacker.lap.ToString() + "/" + _Levels[levelNo - 1].totalLaps.ToString();
        }

        else if (_Levels[levelNo - 1]._Leveltype == LevelType.StreetLight && streetLightLevel == true)
        {
            driftPoints_txt.text = streetLightPoints.ToString() + "/" + _Levels[levelNo - 1].totalNoOfThingsToDestory.ToString();
        }

        else if (_Levels[levelNo - 1]._Leveltype == LevelType.TrashBox && trashBoxLevel == true)
        {
            driftPoints_txt.text = trashBoxPoints.ToString() + "/" + _Levels[levelNo - 1].totalNoOfThingsToDestory.ToString();
        }

        else if (_Levels[levelNo - 1]._Leveltype == LevelType.FireHydrant && fireHydrantLevel == true)
        {
            driftPoints_txt.text = fireHydrantPoints.ToString() + "/" + _Levels[levelNo - 1].totalNoOfThingsToDestory.ToString();
        }

        else if (_Levels[levelNo - 1]._Leveltype == LevelType.CityRacing && cityRacingLevel == true)
        {
            driftPoints_txt.text = playerWaypointChacker.lap.ToString() + "/" + _Levels[levelNo - 1].totalLaps.ToString();
        }
    }

    /// <summary>
    /// Sets the flag for the current level type and writes the starting "current/target" text. The
    /// drift and destroy modes disable the car's WaypointChacker, while the two lap modes keep it
    /// enabled because Update compares its lap count against totalLaps.
    /// </summary>
    public void LoadLevelComponents()
    {
        if (_Levels[levelNo - 1]._Leveltype == LevelType.LongestDrift)
        {
            longestDriftLevel = true;
            PlayerCars[carIndex].GetComponent<WaypointChacker>().enabled = false;
            driftPoints_txt.text = PlayerCars[carIndex].GetComponent<RCC_CarControllerV3>().longestDriftPoint.ToString() + "/" + _Levels[levelNo - 1].totalLongestDriftPoint.ToString();
        }

        else if (_Levels[levelNo - 1]._Leveltype == LevelType.DriftPointCollect)
        {
            driftPointsLevel = true;
            PlayerCars[carIndex].GetComponent<WaypointChacker>().enabled = false;
            driftPoints_txt.text = PlayerCars[carIndex].GetComponent<RCC_CarControllerV3>().driftPoints.ToString() + "/" + _Levels[levelNo - 1].totalDriftPoints.ToString();
        }

        else if (_Levels[levelNo - 1]._Leveltype == LevelType.StreetLight)
        {
            streetLightLevel = true;
            PlayerCars[carIndex].GetComponent<WaypointChacker>().enabled = false;
            driftPoints_txt.text = streetLightPoints.ToString() + "/" + _Levels[levelNo - 1].totalNoOfThingsToDestory.ToString();
        }

        else if (_Levels[levelNo - 1]._Leveltype == LevelType.FireHydrant)
        {
            fireHydrantLevel = true;
            PlayerCars[carIndex].GetComponent<WaypointChacker>().enabled = false;
            driftPoints_txt.text = fireHydrantPoints.ToString() + "/" + _Levels[levelNo - 1].totalNoOfThingsToDestory.ToString();
        }

        else if (_Levels[levelNo - 1]._Leveltype == LevelType.TrashBox)
        {
            trashBoxLevel = true;
            PlayerCars[carIndex].GetComponent<WaypointChacker>().enabled = false;
            driftPoints_txt.text = trashBoxPoints.ToString() + "/" + _Levels[levelNo - 1].totalNoOfThingsToDestory.ToString();
        }

        else if (_Levels[levelNo - 1]._Leveltype == LevelType.StuntLaps)
        {
            stuntLapsLevel = true;
            print(playerWaypointChacker.lap);
            driftPoints_txt.text = "" + playerWaypointChacker.lap + "/" + _Levels[levelNo - 1].totalLaps;
        }

        else if (_Levels[levelNo - 1]._Leveltype == LevelType.CityRacing)
        {
            cityRacingLevel = true;
            driftPoints_txt.text = playerWaypointChacker.lap.ToString() + "/" + _Levels[levelNo - 1].totalLaps.ToString();
        }
    }

    /// <summary>
    /// Adds one to the counter that matches the given tag; any other tag is ignored. For example,
    /// three "TrashBox" calls make trashBoxPoints 3.
    /// </summary>
    public void GetValueOnCollision(string tag)
    {
        if (tag == "StreetLight")
        {
            streetLightPoints++;
        }
        else if (tag == "FireHydrant")
        {
            fireHydrantPoints++;
        }
        else if (tag == "TrashBox")
        {
            trashBoxPoints++;
        }

    }

    /// <summary>
    /// Ends the instruction state started in Start by restoring normal time and showing the playing
    /// HUD and the car controls.
    /// </summary>
    public void Play()
    {
        Time.timeScale = 1;
        Instruction_pnl.SetActive(false);
        OnPlay_pnl.SetActive(true);
        RCC_Canvas.SetActive(true);
    }

    /// <summary>
    /// Toggles between running and paused. Pausing kills the car engine and sets timeScale to 0,
    /// and resuming starts the engine and sets it back to 1.
    /// </summary>
    public void PauseUnPause()
    {
        if (pause == true)
        {
            pause = false;
            Pause_pnl.SetActive(true);
            RCC_Canvas.SetActive(false);
            PlayerCars[carIndex].GetComponent<RCC_CarControllerV3>().KillEngine();
            Time.timeScale = 0f;
        }
        else if (pause == false)
        {
            pause = true;
            Pause_pnl.SetActive(false);
            RCC_Canvas.SetActive(true);
            PlayerCars[carIndex].GetComponent<RCC_CarControllerV3>().StartEngine();
            Time.timeScale = 1f;
        }
    }

    public void ConvertTimer()
    {
        // The seconds are floored like the minutes: 59.6 s shows as "00:59".
        string mins = Mathf.Floor(_Levels[levelNo - 1].myTimer / 60).ToString("00");
        string seconds = Mathf.Floor(_Levels[levelNo - 1].myTimer % 60).ToString("00");
        timerTxt.text = mins + ":" + seconds;
    }

    public void StopAllAudio()
    {
        // Stops every AudioSource the search returns at the moment of the call.
        allAudioSources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
        foreach (AudioSource audioS in allAudioSources)
        {
            audioS.Stop();
        }
    }

    void LevelSuccess()
    {
        gameEnd = true;
        longestDriftLevel = false;
        driftPointsLevel = false;
        streetLightLevel = false;
        fireHydrantLevel = false;
        trashBoxLevel = false;
        stuntLapsLevel = false;
        cityRacingLevel = false;
        RCC_Canvas.SetActive(false);
        // This local score hides the field of the same name.
        int score = 0;

        // Freezing all rigidbody constraints holds the car in place behind the result panel.
        PlayerCars[carIndex].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

        OnPlay_pnl.SetActive(false);
        lvlUp_Pnl.SetActive(true);

        // The reward is a base amount plus a bonus scaled by remaining time over 100. For example,
        // 45 s gives 2000 + 500 × 0.45 = 2225, 15 s gives 1500 + 200 × 0.15 = 1530, and 5 s gives
        // 1000 + 100 × 0.05 = 1005.
        if (remaingTime >= 20) {
            score = Mathf.RoundToInt (2000 + 500 * (remaingTime / 100));
            Score (score);
        } else if (remaingTime > 10 && remaingTime < 20) {
            score = Mathf.RoundToInt (1500 + 200 * (remaingTime / 100));
            Score (score);
        } else if (remaingTime > 1 && remaingTime < 10) {
            score = Mathf.RoundToInt (1000 + 100 * (remaingTime / 100));
            Score (score);
        }
    }

    /// <summary>
    /// Fail path reached from the timer; it clears the mode flags, shows the fail panel and freezes
    /// the car, and it awards no score.
    /// </summary>
    void LevelFail()
    {
        longestDriftLevel = false;
        driftPointsLevel = false;
        streetLightLevel = false;
        fireHydrantLevel = false;
        trashBoxLevel = false;
        stuntLapsLevel = false;
        cityRacingLevel = false;
        OnPlay_pnl.SetActive(false);
        LvlFail_pnl.SetActive(true);
        RCC_Canvas.SetActive(false);
        PlayerCars[carIndex].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        gameEnd = true;
    }

    public void TimeStop()
    {
        Time.timeScale = 0f;
    }

    public void NextLevel()
    {
        // Shows an interstitial ad with argument 2, then asks for the level-selection scene.
        ConsoliAds.Instance.ShowInterstitial(2);
        SceneManager.LoadScene("LevelSelection");
        print (LevelManger.ins);
        // This is called after LoadScene. In Unity the scene switch completes at the end of the
        // frame, so this call still runs in the current scene.
        LevelManger.ins.LevelCompleted (3);
    }

    /// <summary>
    /// Mutes or unmutes all audio through the global listener volume, showing volImg[0] while muted
    /// and volImg[1] while sound is on.
    /// </summary>
    public void triggerAudio()
    {
        if (AudioListener.volume > 0)
        {
            AudioListener.volume = 0;
            volumeBtn.GetComponent<Image>().sprite = volImg[0];
        }
        else
        {
            AudioListener.volume = 1;
            volumeBtn.GetComponent<Image>().sprite = volImg[1];
        }
    }

    /// <summary>
    /// Adds this level's reward to the total saved under the "Score" PlayerPrefs key. rewardTxt
    /// shows the reward and totalScore_txt shows the new total; for example, a saved 3000 plus 2225
    /// gives 5225.
    /// </summary>
    public void Score(int scoreVal)
    {
        int m_score = 0;
        rewardTxt.text = scoreVal.ToString();
        m_score = PlayerPrefs.GetInt("Score");
        m_score += scoreVal;
        PlayerPrefs.SetInt("Score", m_score);
        totalScore_txt.text = m_score.ToString();
    }

    public void SelectMission(string type)
    {

    }

    public void MissionSelection()
    {

    }

    public void StartSubMission()
    {
    }

    public void PointsCollection()
    {

    }

    public void QuitGame()
    {
        Application.Quit();
    }
    public void MainMenu()
    {
        // Time.timeScale keeps its value across scene loads, so it is reset to 1 here to keep the
        // next scene from starting paused.
        Time.timeScale = 1;
        SceneManager.LoadScene("MainMenu");
    }
    public void Restart()
    {
        ConsoliAds.Instance.ShowInterstitial(3);
        // Resets the time scale for the same reason as MainMenu before reloading the gameplay
        // scene.
        Time.timeScale = 1;
        SceneManager.LoadScene("MainScene");
    }
    public void Next()
    {

    }

    public void RestartMainMission()
    {

    }

    public void rateUrl()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.driftgame");
    }
    public void moregames()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.driftgame");


    }
    /// <summary>
    /// Per-level settings edited in the inspector. _Leveltype decides which goal field is checked:
    /// totalLongestDriftPoint, totalDriftPoints, totalNoOfThingsToDestory or totalLaps.
    /// playerPosition gives the spawn pose, and myTimer is the time limit in seconds, which Update
    /// decrements in place during play.
    /// </summary>
    [System.Serializable]
    public class Levels
    {

        public LevelType _Leveltype;
        public GameObject levelToActivate;
        public Transform playerPosition;
        public AudioClip levelSound;
        public GameObject levelHint_pnl;
        public string instructions, levelName;
        public float myTimer;
        public int totalLongestDriftPoint, totalDriftPoints, totalNoOfThingsToDestory, totalLaps;
    }
}
