using UnityEngine;

/// <summary>
/// The level's traffic manager.
/// </summary>
public class AIContoller: MonoBehaviour {

    // The level scene's instance, set in Awake so that it is there before Engine.Start asks for traffic
    public static AIContoller manager;

    // Number of traffic cars on the road
    public int currentVehicles;

    void Awake() {
        manager = this;
    }
}
