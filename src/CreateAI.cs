using UnityEngine;

/// <summary>
/// Puts the traffic cars of a checkpoint on the road.
/// </summary>
public class CreateAI: MonoBehaviour {

    // Prefab tagged "TrafficCar"
    public GameObject trafficCar;

    // Create a traffic car at each node, facing its way, and count it for the manager
    public void CreateTrafficForCheckPoint(Node[] nodes) {
        foreach (Node node in nodes) {
            Instantiate(trafficCar, node.transform.position, node.transform.rotation);
            AIContoller.manager.currentVehicles++;
        }
    }
}
