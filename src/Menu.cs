using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


/// <summary>
/// Main menu: shows saved progress, unlocks levels, and stores the chosen controls and car colour
/// in PlayerPrefs.
/// </summary>
public class Menu: MonoBehaviour {

    public string packageName;

    public Slider progressBar;
    public Text progressText;

    /// <summary>
    /// One entry for each of the 9 levels. The sum, 8+9+7+9+8+7+9+8+7 = 72, must equal
    /// totalCheckPointCount, so change both together.
    /// </summary>
    int[] checkPointCounts = { 8, 9, 7, 9, 8, 7, 9, 8, 7 };
    int totalCheckPointCount = 72;
    public const int totalLevel = 9;
    public static int currentLevel;

    public RectTransform levels;

    public GameObject optionsPanel;
    public GameObject steeringWheelCheckMark;
    public GameObject accelerationCheckMark;
    public GameObject carBody, leftDoor, rightDoor;
    public GameObject licensesButton, licensesPanel;
    public Material[] materialColors;

    RCC_Settings RCCSettingsInstance;
    RCC_Settings RCCSettings {
        get {
            if (RCCSettingsInstance == null)
                RCCSettingsInstance = RCC_Settings.Instance;
            return RCCSettingsInstance;
        }
    }

    #region PRIVATE_METHODS

    /// <summary>
    /// This function is called when the script is loaded.
    /// </summary>
    void Start() {

        // Restore selected control
        LoadControl();

        // Load color to preview
        LoadColor();

        // Load Progress
        LoadProgress();
    }

    // Set levels progress and arrange locked levels
    void LoadProgress() {

        // Load current level from PlayerPrefs
        currentLevel = PlayerPrefs.GetInt("currentLevel", 0);

        // Arrange level tabs screen coordinates
        if (currentLevel >= 6) {
            // From level 6 on, the level strip is moved so that the later tabs are in view.
            levels.anchoredPosition = new Vector2(1052, 0f);
        }

        // Remove locked icons of unlocked levels
        int totalProgress = 0;
        for (int i = 0; i < currentLevel; i++) {
            // GameObject.Find only returns active objects, so the objects named LevelLocked0..8,
            // Text0..8 and Progress0..8 must be active when the menu starts.
            GameObject.Find("LevelLocked" + i).SetActive(false);
            GameObject.Find("Text" + i).GetComponent<Text>().text = "COMPLETED";
            GameObject.Find("Progress" + i).GetComponent<Slider>().value = 100;
            totalProgress += checkPointCounts[i];
        }

        // After all nine levels are finished, currentLevel is 9 and no level is in progress.
        if (currentLevel < totalLevel) {
            GameObject.Find("LevelLocked" + currentLevel).SetActive(false);

            int levelProgress = PlayerPrefs.GetInt("level" + currentLevel + "checkpoint", 0);
            totalProgress += levelProgress;
            GameObject.Find("Text" + currentLevel).GetComponent<Text>().text = "CHECKPOINT " + levelProgress + "/" + checkPointCounts[currentLevel];
            GameObject.Find("Progress" + currentLevel).GetComponent<Slider>().value = (float)levelProgress / checkPointCounts[currentLevel];
        }

        for (int i = currentLevel + 1; i < totalLevel; i++) {
            GameObject.Find("Progress" + i).SetActive(false);
        }

        // Set total progress bar value
        progressBar.value = (float)totalProgress / totalCheckPointCount * 100;
        progressText.text = "PROGRESS %" + (int)progressBar.value;
    }

    #endregion

    #region PUBLIC_METHODS

    // Start selected level
    public void StartLevel(int levelId) {

        // Can't start locked level
        if (levelId <= currentLevel) {

            // If user wants to play a completed level, start at checkpoint 0
            if (levelId < currentLevel) {
                PlayerPrefs.SetInt("level" + levelId + "checkpoint", 0);
            }

            // The level scene reads the chosen level from currentLevel
            currentLevel = levelId;

            // Load selected level
            SceneManager.LoadScene(levelId + 1);
        }
    }

    // Opens the store page of the game
    public void RateUs() {
        Application.OpenURL("market://details?id=" + packageName);
    }

    // Quits application
    public void QuitGame() {
        Application.Quit();
    }

    // Handle the status of options panel
    public void OpenCloseOptions() {
        if (optionsPanel.activeInHierarchy) {
            optionsPanel.SetActive(false);
            licensesButton.SetActive(true);
        } else {
            optionsPanel.SetActive(true);
            licensesButton.SetActive(false);
        }
    }

    // Handle the status of licenses panel  
    public void OpenCloseLicenses() {
        if (licensesPanel.activeInHierarchy) {
            licensesPanel.SetActive(false);
        } else {
            licensesPanel.SetActive(true);
        }
    }

    // Load previous selected control or set initial control for first time
    void LoadControl() {

        // On first launch the default is accelerometer (1). The flag stops later launches from
        // overwriting the player's choice.
        if (PlayerPrefs.GetInt("onetimesinit", 0) == 0) {
            PlayerPrefs.SetInt("control", 1);
            PlayerPrefs.SetInt("onetimesinit", 1);
        }

        int control = PlayerPrefs.GetInt("control", 1);

        // Steering wheel
        if (control == 0) {
            steeringWheelCheckMark.SetActive(true);
            accelerationCheckMark.SetActive(false);
            // Exactly one of the two steering modes is turned on at a time.
            RCCSettings.useAccelerometerForSteering = false;
            RCCSettings.useSteeringWheelForSteering = true;
        } 
        // Accelereation
        else {
            steeringWheelCheckMark.SetActive(false);
            accelerationCheckMark.SetActive(true);
            RCCSettings.useAccelerometerForSteering = true;
            RCCSettings.useSteeringWheelForSteering = false;
        }
    }

    // Select and save the new control
    public void SelectControl(int control) {

        // Save control to player prefs
        PlayerPrefs.SetInt("control", control);

        // Steering wheel selection activates the steering wheel and sets it as the control system, deactivate accelerometer
        if (control == 0) {
            RCCSettings.useAccelerometerForSteering = false;
            RCCSettings.useSteeringWheelForSteering = true;
            steeringWheelCheckMark.SetActive(true);
            accelerationCheckMark.SetActive(false);
        // Else set accelerometer as the control system
        } else {
            RCCSettings.useAccelerometerForSteering = true;
            RCCSettings.useSteeringWheelForSteering = false;
            steeringWheelCheckMark.SetActive(false);
            accelerationCheckMark.SetActive(true);
        }
    }

    // Load previous selected color
    public void LoadColor() {

        // Get color from PlayerPrefs
        int color = PlayerPrefs.GetInt("color", 0);

        // Set color by correct color id on correct material
        SetColor(carBody, 0, color);
        SetColor(leftDoor, 2, color);
        SetColor(rightDoor, 1, color);

        // Save initial value
        PlayerPrefs.SetInt("color", color);

    }

    // Select and save new color
    public void SelectColor(int colorId) {

        // Set color by correct color id on correct material
        SetColor(carBody, 0, colorId);
        SetColor(leftDoor, 2, colorId);
        SetColor(rightDoor, 1, colorId);
        
        // Save selected color
        PlayerPrefs.SetInt("color", colorId);
    }

    // Setting color material of "obj" by his material list index and color index
    public void SetColor(GameObject obj, int index = 0, int colorId = 0) {

        Material[] mats = new Material[obj.GetComponent<Renderer>().materials.Length];

        for (int i = 0; i < obj.GetComponent<Renderer>().materials.Length; i++) {
            mats[i] = obj.GetComponent<Renderer>().materials[i];
        }
        mats[index] = materialColors[colorId];
        obj.GetComponent<Renderer>().materials = mats;
    }

    #endregion
}
