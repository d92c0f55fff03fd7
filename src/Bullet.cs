/*
 * Destroys its own object on entering a trigger tagged Obstacle, or once the lifetime given to
 * SetLifeTime counts down to zero.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {
    private float lifeTime;
    
    public void SetLifeTime(float time) {
        lifeTime = time;
    }

    void OnTriggerEnter(Collider other) {
        if(other.CompareTag("Obstacle")) {
            Destroy(gameObject);
        }
    }
    
    void Update() {
        lifeTime -= Time.deltaTime;
        if(lifeTime <= 0) {
            Destroy(gameObject);
        }
    }
}
