/*
 * On each interaction event, spawns the particles prefab at this object's position and rotation
 * and destroys the copy after lifetime seconds.
 */
using UnityEngine;

public class InteractionParticles : MonoBehaviour, IInteractionEvent {
	
	public GameObject particles;
	public float lifetime = 3f;
	
	public void FireEvent(EntityBase e){
		GameObject clone = (GameObject)Instantiate(particles, transform.position, transform.rotation);
		Destroy(clone, lifetime);
	}
}
