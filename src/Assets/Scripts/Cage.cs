/*
 * Runs a timed ritual in a cage and lets the cage be broken open. Activate, called from the
 * camera's trigger, starts a countdown that runs only while the caged enemy exists; at zero it
 * sprays blood once and untags the cage. A missing enemy hides the circle and bar and retags the
 * cage as free. Enough Kill calls flag the cage, and LateUpdate then reports to GameManager,
 * boosts the hero, spawns a sheep and destroys the cage.
 */
using UnityEngine;

public class Cage : Attackable {
	
	void Start () {
		_timerStartValue = _ritualDuration;
	}


	void Update () {

		if (_enemy == null) {
			_summoningCircle.SetActive(false);
			_resourceBar.gameObject.SetActive(false);
			
			gameObject.tag = "Cage (Free)";
		}
		
		if (_isRitualStarted == true && _enemy != null) {
			_ritualDuration -= Time.deltaTime;
			
			_resourceBar.SetValue(_ritualDuration / _timerStartValue);
		}

		// The animator flag makes the blood burst run once, rather than every frame after the
		// timer ends.
		if (_ritualDuration <= 0 && GetComponent<Animator>().GetBool("isRitualDone") == false) {
			GetComponent<Animator>().SetBool("isRitualDone", true);

			Object blood = Resources.Load("Blood");
			
			int bloodAmount = Random.Range(20, 60);
			for (int i = 0; i < bloodAmount; i++) {
				Instantiate(blood, transform.position, Quaternion.identity);
			}	
			
			_summoningCircle.SetActive(false);
			_resourceBar.gameObject.SetActive(false);
		}
		
		if (_ritualDuration <= 0)
			gameObject.tag = "Untagged";

	}
	
	void LateUpdate () {
		Object sheep = Resources.Load("Sheep");
		
		if (_flaggedForKill) {
			GameManager.Instance.OnCageDestroy();
			
			Hero.Instance.GiveSpeedBoost(GameManager.SPEED_BOOST_BONUS);
			
			Instantiate(sheep, transform.position, Quaternion.identity);
			
			Destroy(gameObject);
		}
	}

	public float GetRitualDuration() {
	
		return _ritualDuration;
	}
	
	public void Activate() {
		_isRitualStarted = true;
		_resourceBar.gameObject.SetActive(true);
	}
	
	public override void Kill () {
		Object metal = Resources.Load("Metal");
		
		int metalAmount = Random.Range(5, 10);
		for (int i = 0; i < metalAmount; i++) {
			Instantiate(metal, transform.position, Quaternion.identity);
		}
		
		_hp--;
		if (_hp <= 0)
			_flaggedForKill = true;
	}
	
	private int _hp = GameManager.CAGE_HIT_POINTS;
	
	[SerializeField]	private ResourceBar	_resourceBar;
	[SerializeField]	private Enemy _enemy;
	
	[SerializeField]	private GameObject _summoningCircle;
	
	private float _timerStartValue;
	
	private float _ritualDuration = GameManager.CAGE_RITUAL_DURATION;
	
	private bool _flaggedForKill;
	
	private bool _isRitualStarted;

}
