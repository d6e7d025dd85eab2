/*
 * Declares victory through GameManager when the player enters this trigger.
 */
using UnityEngine;

public class Goal : MonoBehaviour {

	void OnTriggerEnter2D (Collider2D other) {
		bool hero = other.CompareTag("Player");
		if (hero) {
			GameManager.Instance.Victory();
		}
	}
}
