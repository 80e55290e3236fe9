using UnityEngine;

public class Trailer: MonoBehaviour {

    #region PRIVATE METHODS

    /// <summary>
    /// Called when the <see cref="Collider"/> other touches colider object.
    /// </summary>
    /// <param name="collision">The collision.</param>
    void OnCollisionEnter(Collision collision) {
        
		// Check number of collider and relative velocity
		if (collision.contacts.Length < 1 || collision.relativeVelocity.magnitude < 5.5f) {
            // Contacts with no points, or a relative speed below 5.5 units per second, are
            // ignored. Only harder hits count as a crash.
            return;
        }

        // Crashed flag for engine
        StaticVariables.isCrashed = true;
    }

#endregion
}
