/*
 * While the player is inside this trigger, the hero is marked hidden and the bush turns half
 * transparent; leaving restores both.
 */
using UnityEngine;

public class Bush : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
		_spriteRenderer = GetComponent<SpriteRenderer>();
	}
	
	void OnTriggerEnter2D (Collider2D other) {
		if (other.CompareTag("Player")) {
			// Enemy reads this hidden flag to drop or skip a chase.
			other.GetComponent<Hero>().SetHidden(true);
			
			_spriteRenderer.color = new Color(1f, 1f, 1f, 0.5f);
		}
	}
	
	void OnTriggerExit2D (Collider2D other) {
		if (other.CompareTag("Player")) {
			other.GetComponent<Hero>().SetHidden(false);
			
			_spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
		}
	}
	
	private SpriteRenderer _spriteRenderer;
}
