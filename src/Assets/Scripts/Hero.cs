/*
 * Moves the hero by the arrow axes each frame, faster while a boost timer, which GiveSpeedBoost
 * adds to, runs down, and refills fractional assassination tokens up to a cap. On a collision, a
 * whole token is spent to kill an Attackable; otherwise, touching an Enemy ends the game. The
 * first live Hero becomes Instance; a destroyed one compares as null, so a reloaded hero replaces
 * it.
 */
using UnityEngine;

public class Hero : MonoBehaviour {

	void Awake () {
		if (_instance == null) {
			_instance = this;
		}
	}

	void Update () {
		float movement = Time.deltaTime * GameManager.HERO_MOVEMENT_SPEED;

		if (_speedBoostTimer > 0) {
			_speedBoostTimer -= Time.deltaTime;
			movement *= GameManager.SPEED_BOOST_MULTIPLIER;
		}

		transform.position += new Vector3(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical")) * movement;

		_assassinationTokens = Mathf.Min(_assassinationTokens + Time.deltaTime / GameManager.HERO_ASSASSINATION_COOLDOWN, _maxAssassinationTokens);
	}

	void OnCollisionEnter2D (Collision2D other) {
		Attackable attackable = other.gameObject.GetComponent<Attackable>();

		if (attackable && _assassinationTokens >= 1) {
			_assassinationTokens -= 1;
			attackable.Kill();
		}
		else if (other.gameObject.GetComponent<Enemy>()) {
			GameManager.Instance.GameOver();
		}
	}

	public void SetHidden (bool hidden) {
		_isHidden = hidden;
	}

	public bool IsHidden () {
		return _isHidden;
	}

	public void GiveSpeedBoost (float bonus) {
		_speedBoostTimer += bonus;
	}

	public float GetAssassinationTokens () {
		return _assassinationTokens;
	}

	private float _assassinationTokens;
	private float _speedBoostTimer;
	private bool _isHidden;

	[SerializeField]	private float _maxAssassinationTokens = 3;

	public static Hero Instance { get { return _instance; }}

	private static Hero _instance;
}
