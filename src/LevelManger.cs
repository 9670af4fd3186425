using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelManger : MonoBehaviour
{
    public static LevelManger ins;
    // Level 1 first.
    public Button[] levelButtons;

    void Awake()
    {
        ins = this;
    }

    void Start()
    {
        // A level is open when it is level 1 or the level before it has stars.
        for (int i = 0; i < levelButtons.Length; i++)
        {
            levelButtons[i].interactable = i == 0 || PlayerPrefs.GetInt("Stars" + i) > 0;
        }
    }

    public void SelectLevel(int level)
    {
        PlayerPrefs.SetInt("CurrentLevel", level);
        SceneManager.LoadScene("MainScene");
    }

    public void LevelCompleted(int stars)
    {
        PlayerPrefs.SetInt("Stars" + PlayerPrefs.GetInt("CurrentLevel"), stars);
    }
}
