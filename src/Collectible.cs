/*
 * Base for pickups: when the player enters the trigger, the subclass's OnCollect runs and then the
 * pickup destroys itself.
 */
using UnityEngine;

public abstract class Collectible : MonoBehaviour {
    void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Player")) {
            OnCollect(other.gameObject);
            GameObject.Destroy(this.gameObject);
        }
    }

    public abstract void OnCollect(GameObject other);
}
