/*
 * Gives each blood drop a random size and an upward kick, then freezes it where it falls below a
 * floor near its spawn height.
 */
using UnityEngine;

public class Blood : MonoBehaviour {

	void Start () {
		// The floor sits up to 0.5 units below the spawn point.
		_startY = transform.position.y + Random.Range(0, -0.5f);
		
		transform.localScale *= Random.Range(randomScale.x, randomScale.y);
		
		GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(-2f, 2f), Random.Range(2f, 5f)), ForceMode2D.Impulse);

	}
	
	void Update () {
		
		if (transform.position.y < _startY)
		{
			Destroy(GetComponent<Rigidbody2D>());
			GetComponent<Blood>().enabled = false;
		}
		
	}

	[SerializeField] private Vector2 randomScale;
	
	private float _startY;
	
}
