using UnityEngine;

public class PlayerCar: MonoBehaviour {

    public CreateAI createAI; 

    #region PRIVATE METHODS

    /// <summary>
    /// This function is called when the script is loaded.
    /// </summary>
    void Start() {
		
	}

	/// <summary>
	/// This function is called every frame.
	/// </summary>
	void Update() {
		
	}

	/// <summary>
    /// Called when the <see cref="Collider"/> other enters the trigger.
    /// </summary>
    /// <param name="col">The collider.</param>
    void OnTriggerEnter(Collider col) {
        
		// If player past the checkpoint
		if (col.gameObject.tag == "Checkpoint") {

			// Destroy exited checkpoint's traffic cars
			DestroyCurrentTrafficCars();

			// Deactivate passed checkpoint
			col.gameObject.SetActive(false);

			// Engine methods for passing checkpoint
			Engine.CheckPointOnTriggerEnter();
			
            // Create new checkpoint's traffic cars
			createAI.CreateTrafficForCheckPoint(col.gameObject.GetComponent<CheckPoint>().trafficNodes);
        }
    }

    #endregion

    #region PUBLIC METHODS

    // Destroy all traffic cars
    public void DestroyCurrentTrafficCars() {
        // This finds every object tagged TrafficCar, not only the cars created for the current
        // checkpoint.
        GameObject[] trafficCars = GameObject.FindGameObjectsWithTag("TrafficCar");
        foreach(GameObject trafficCar in trafficCars) {
            Destroy(trafficCar);
            // The manager's vehicle count is lowered by one for each destroyed car so it stays in
            // step. Destroy takes effect at the end of the frame.
            AIContoller.manager.currentVehicles--;
        }
    }

    #endregion
}
