using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs one level scene. Trigger and collision handlers only set flags in StaticVariables, and
/// DelayedUpdate acts on those flags here.
/// </summary>
public class Engine: MonoBehaviour {


    public Transform[] checkPoints;
    public Transform[] restartPositions;
    public GameObject car;
    public GameObject trailer;
    public GameObject endGamePanel;
    public Text endGameText;
    bool endGameProcess = false;

    public GameObject pausePanel;
    public GameObject pauseButton;

    public AudioSource horn;
    public Image iHeadlights, bHeadlights;
    public GameObject headlights;

    bool wiperRunning = false;
    bool wiperStop = false;
    public GameObject wipers, wiperl;

    public Text textCurrentCheckPoint;
    public Slider sliderCurrentCheckPoint;

    public AudioSource audioCheckPoint, audioCrash;

    public Material[] materialColors;
    public GameObject carBody, leftDoor, rightDoor;

    #region PRIVATE_METHODS

    /// <summary>
    /// This function is called when the script is loaded.
    /// </summary>
    void Start() {

        // Load selected car color
        LoadColor();

        // Load level 
        LoadLevel();

        // Start coroutine delayed update
        StartCoroutine(DelayedUpdate(0.08f));

        // Check unity ad supported
        if(Advertisement.isSupported) {
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
        }
    }

    // Shows a unity ad as soon as it is ready
    IEnumerator ShowUnityAd() {

        while (!Advertisement.IsReady()) {
            yield return null;
        }

        Advertisement.Show();
    }

    // Setting color of selected car for specified materials of model
    public void LoadColor() {

        // If nothing is saved yet, colour 0 is used and then written back, so the key exists from
        // then on.
        int color = PlayerPrefs.GetInt("color", 0);
        
        // These material slots (body 0, left door 2, right door 1) must match the same calls in
        // Menu, or the menu preview and the in-game car will differ.
        SetColor(carBody, 0, color);
        SetColor(leftDoor, 2, color);
        SetColor(rightDoor, 1, color);

        PlayerPrefs.SetInt("color", color);
    }

    // Setting color material of "obj" by his material list index and color index
    public void SetColor(GameObject obj, int index = 0, int colorId = 0) {

        // Renderer.materials gives back a copy, so the array is changed and then assigned as a
        // whole. Assigning one element of the getter's result would have no effect. index must be
        // below the renderer's material count, and colorId below materialColors.Length.
        Material[] mats = new Material[obj.GetComponent<Renderer>().materials.Length];
        for (int i = 0; i < obj.GetComponent<Renderer>().materials.Length; i++) {
            mats[i] = obj.GetComponent<Renderer>().materials[i];
        }
        mats[index] = materialColors[colorId];
        obj.GetComponent<Renderer>().materials = mats;
    }

    // Setting initial values for level
    void LoadLevel() {

        // Reset game status
        StaticVariables.isCompleted = false;
        StaticVariables.isCrashed = false;
        StaticVariables.resetTextCheckpoint = false;

        // Load checkpoint from PlayerPrefs for current level
        StaticVariables.currentCheckPoint = PlayerPrefs.GetInt("level" + Menu.currentLevel + "checkpoint", 0);
        // Element 0 is the start, so the level is finished when currentCheckPoint reaches Length -
        // 1. For example, 9 checkpoint objects give "Checkpoint 0/8". The saved checkpoint must be
        // a valid index into both checkPoints and restartPositions.
        StaticVariables.totalCheckPoint = checkPoints.Length - 1;

        // Deactivate starting checkpoint
        checkPoints[StaticVariables.currentCheckPoint].gameObject.SetActive(false);

        // Set text of current checkpoint
        textCurrentCheckPoint.text = "Checkpoint " + StaticVariables.currentCheckPoint + "/" + StaticVariables.totalCheckPoint;

        // Set slider
        sliderCurrentCheckPoint.maxValue = StaticVariables.totalCheckPoint;
        sliderCurrentCheckPoint.value = StaticVariables.currentCheckPoint;

        // Set car to appropriate starting position
        car.transform.position = restartPositions[StaticVariables.currentCheckPoint].transform.position;
        // restartPositions is indexed the same way as checkPoints.
        car.transform.rotation = restartPositions[StaticVariables.currentCheckPoint].transform.rotation;

        // Instantiate traffic cars for starting checkpoint
        car.GetComponent<PlayerCar>().createAI.CreateTrafficForCheckPoint(checkPoints[StaticVariables.currentCheckPoint].GetComponent<CheckPoint>().trafficNodes);
    }

    /// <summary>
    /// This function is called every frame.
    /// </summary>
    void Update() {

    }

    // Delayed Update
    IEnumerator DelayedUpdate(float delay) {

        // The flags are checked every 0.08 s instead of every frame. WaitForSeconds uses scaled
        // time, so this loop almost stops while paused.
        while (true) {
            yield return new WaitForSeconds(delay);

            // If game is completed
            if (!endGameProcess && StaticVariables.isCompleted) {

                endGamePanel.SetActive(true);
                endGameText.text = "LOADING NEXT LEVEL";
                StartCoroutine(LoadNextLevel());
                // This latch makes completion and crash each run only once. After a crash it is
                // cleared in RestartLastCheckPoint. After completion it stays set until the next
                // scene loads.
                endGameProcess = true;
                
            }

            // If car is crashed
            if (!endGameProcess && StaticVariables.isCrashed) {

                endGamePanel.SetActive(true);
                endGameText.text = "STARTING AT LAST CHECKPOINT";
                endGameProcess = true;
                audioCrash.Play();

                // Do not show unity ad level 0 and checkpoint 0
                if (Menu.currentLevel == 0 && StaticVariables.currentCheckPoint ==0) { 
                }
                else if (UnityEngine.Random.Range(0, 100) > 50) {
                    StartCoroutine(ShowUnityAd());
                }

                // The restart runs at the same time as the ad. It does not wait for the ad to
                // finish.
                StartCoroutine(RestartLastCheckPoint());

            }

            // If wipers should be stoped, check the position
            if(wiperStop) {
                // The animator is turned off only once the left wiper is within 1 degree of its
                // rest angle, so it stops at the bottom. Euler angles run from 0 to 360, so a
                // value just below 360 does not count.
                if (wiperl.transform.localEulerAngles.z < 1) {
                    wipers.GetComponent<Animator>().enabled = false;
                    wiperStop = false;
                }
            }

            // Reset checkpoint text
            if(StaticVariables.resetTextCheckpoint) {
                textCurrentCheckPoint.text = "Checkpoint " + StaticVariables.currentCheckPoint + "/" + StaticVariables.totalCheckPoint;

                // Set slider
                sliderCurrentCheckPoint.value = StaticVariables.currentCheckPoint;

                // Play checpoint audio
                audioCheckPoint.Play();

                // Clear flag
                StaticVariables.resetTextCheckpoint = false;
            }
        }
    }

    // Engine static method for reaching checkpoints
    public static void CheckPointOnTriggerEnter() {

        StaticVariables.currentCheckPoint++;

        // Set flag for checpoint text
        StaticVariables.resetTextCheckpoint = true;

        // If last checkpoint
        if (StaticVariables.currentCheckPoint >= StaticVariables.totalCheckPoint) {

            // Level is completed
            StaticVariables.isCompleted = true;

            // Raise current level, never lowering it when a completed level is replayed
            PlayerPrefs.SetInt("currentLevel", System.Math.Max(PlayerPrefs.GetInt("currentLevel", 0), Menu.currentLevel + 1));
            // LoadNextLevel reads the value after this increment.
            Menu.currentLevel++;

            // If the next level is a completed one, start it at checkpoint 0, as Menu.StartLevel does
            if (Menu.currentLevel < PlayerPrefs.GetInt("currentLevel", 0)) {
                PlayerPrefs.SetInt("level" + Menu.currentLevel + "checkpoint", 0);
            }
        }

        // Else save respective checkpoint level
        else {
            PlayerPrefs.SetInt("level" + Menu.currentLevel + "checkpoint", StaticVariables.currentCheckPoint);
        }
    }

    // Load next level, or return to the main menu after the last level
    IEnumerator LoadNextLevel() {

        yield return new WaitForSeconds(1.5f);

        // Scene index is level + 1 because scene 0 is the menu. Finishing level index 8 makes
        // currentLevel 9, which goes back to the menu.
        if (Menu.currentLevel != Menu.totalLevel) {
            SceneManager.LoadScene(Menu.currentLevel + 1);
        }
        else {
            SceneManager.LoadScene(0);
        }

    }

    // Restart last checkpoint, set positions of trailer, car and destroying recently created traffic
    IEnumerator RestartLastCheckPoint() {
        yield return new WaitForSeconds(1.0f);

        // Both bodies are made kinematic so that moving them does not carry over velocity or
        // impact forces.
        trailer.GetComponent<Rigidbody>().isKinematic = true;
        car.GetComponent<Rigidbody>().isKinematic = true;

        car.transform.position = restartPositions[StaticVariables.currentCheckPoint].transform.position;
        car.transform.rotation = restartPositions[StaticVariables.currentCheckPoint].transform.rotation;
        // This is in the parent's local space, so the offset only holds while the trailer keeps
        // the same parent.
        trailer.transform.localPosition = new Vector3(0.01860762f, -1.39f, -4.55f);
        trailer.transform.localRotation = Quaternion.identity;

        car.GetComponent<PlayerCar>().DestroyCurrentTrafficCars();

        // The bodies stay frozen for a further second before physics is turned back on.
        yield return new WaitForSeconds(1.0f);

        trailer.GetComponent<Rigidbody>().isKinematic = false;
        car.GetComponent<Rigidbody>().isKinematic = false;

        car.GetComponent<PlayerCar>().createAI.CreateTrafficForCheckPoint(checkPoints[StaticVariables.currentCheckPoint].GetComponent<CheckPoint>().trafficNodes);

        // The flags are cleared last so that DelayedUpdate cannot start a second restart partway
        // through this sequence.
        StaticVariables.isCrashed = false;
        endGameProcess = false;
        endGamePanel.SetActive(false);
    }

    #endregion


    #region PUBLIC_METHODS

    // Handle pause operations for resume
    public void Resume() {
        pauseButton.SetActive(true);
        pausePanel.SetActive(false);
        Time.timeScale = 1.0f;
    }

    // Handle pause operations for pause
    public void Pause() {
        pauseButton.SetActive(false);
        pausePanel.SetActive(true);
        // The scale is set near zero instead of exactly zero. Physics and scaled waits, including
        // DelayedUpdate, still advance, but very slowly.
        Time.timeScale = 0.000001f;
    }

    // Returns to the main menu
    public void MainMenu() {

        // Time scale should be restored
        Time.timeScale = 1.0f;

        // Show ad when returning to main menu
        StartCoroutine(ShowUnityAd());

        // Load Main menu scene
        SceneManager.LoadScene(0);
    }

    // Play horn sound
    public void Horn() {

        // Stop horn if it already playing
        if (horn.isPlaying) {
            // Stopping first makes a repeated press restart the sound from the beginning.
            horn.Stop();
        }

        // Play horn
        horn.Play();
    }

    // Active/deacivate headlights
    public void Headlights() {

        // If active, deactivate both images and headlights
        if(iHeadlights.color == Color.green) {
            headlights.SetActive(false);
            iHeadlights.color = Color.white;
            bHeadlights.color = Color.white;
        }
        // If not active, activate both headlights and images
        else {
            headlights.SetActive(true);
            iHeadlights.color = Color.green;
            bHeadlights.color = Color.green;
        }
    }

    // Start/stop wiper
    public void Wiper() {

        // If wiper is already stopping, do nothing
        if (!wiperStop) {

            // If wiper is not running yet, start it
            if (!wiperRunning) {
                wipers.GetComponent<Animator>().enabled = true;
                wiperRunning = true;
            }

            // Stop wiper at next bottom position
            else {
                wiperRunning = false;
                wiperStop = true;
            }
        }
    }

    #endregion

}
