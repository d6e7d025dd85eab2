/*
 * Sets the sprite's sorting order from its height so lower objects draw in front; for example, y
 * of 1.5 gives order -150.
 */
using UnityEngine;

public class DepthSorter : MonoBehaviour {

	void Start () {
		_spriteRenderer = GetComponent<SpriteRenderer>();
		
		if (!_spriteRenderer) {
			Debug.LogWarning("No sprite renderer found");
			GetComponent<DepthSorter>().enabled = false;
		}
	}
	
	void Update () {
	
		float sortingValue = transform.position.y * -100;
	
		_spriteRenderer.sortingOrder = (int)sortingValue;
	}
	
	private SpriteRenderer _spriteRenderer;
}
