using UnityEngine;

/// <summary>
/// A traffic point on the road. Its transform says where a traffic car stands and which way it faces.
/// </summary>
public class Node: MonoBehaviour {
}
