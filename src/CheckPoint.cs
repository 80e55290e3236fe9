/*
 * Unity component whose public array lets traffic nodes be assigned in the inspector for this
 * checkpoint.
 */
using UnityEngine;
public class CheckPoint : MonoBehaviour {
  public Node[] trafficNodes;
}
