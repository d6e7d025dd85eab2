/*
 * Holds game-wide tuning values and a static instance that other scripts reach, and moves the game
 * through title, playing, game-over and victory states. Each frame it handles keys (F1 starts play
 * from the title, F2 reloads the first scene, Escape quits), fills the assassination meter and,
 * while playing, updates the time and freed-cage labels. Cages report through OnCageDestroy, and
 * GameOver and Victory show their splash screens.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class GameManager : MonoBehaviour {
		public static float HERO_MOVEMENT_SPEED	= 2;
		public static float HERO_ASSASSINATION_COOLDOWN	= 3;
	
		public static float SPEED_BOOST_BONUS = 10;
		public static float SPEED_BOOST_MULTIPLIER = 2;
	
		public static int CAGE_HIT_POINTS = 2;
		public static float CAGE_RITUAL_DURATION = 5;
	
		void Awake () {
			// Only the first instance becomes the shared one; later ones stay but are not
			// reachable through Instance.
			if (_instance == null) {
				_instance = this;
			}
		}
		
		void Start () {
			_audioSources = GetComponents<AudioSource>();
			
			// Needs at least two AudioSources on this object; the second is played here and again
			// on F1.
			_audioSources[1].Play();
			
			// The total counts the Cage components under the parent at start, so cages added later
			// are not counted.
			_cageCountTotal = _cagesParent.GetComponentsInChildren<Cage>().Length;
		}
	
	void Update () {
		ProcessGlobalInput();
		
		UpdateAssassinationCounter();
		
		if (_state == STATE.PLAYING) {
		
			_playTime += Time.deltaTime;
			foreach (Text timeLabel in _timeLabels) {
				timeLabel.text = GetPlayTimeFormatted(_playTime);
			}
			
			foreach (Text friendLabel in _friendLabels) {
				friendLabel.text = GetCageCountFormatted(_cageCount, _cageCountTotal);
			}
		}
	}
	
	private string GetPlayTimeFormatted (float totalTime) {
		
		// The third field holds hundredths of a second: 75.456 seconds gives 01:15:45.
		int milliSeconds = (int)((totalTime - (int) totalTime) * 100);
		int min = (int) (totalTime / 60);
		int sec = (int) totalTime - min * 60;
		
		return string.Format ("{0:00}:{1:00}:{2:00}", min, sec, milliSeconds);
		
	}
	
	private string GetCageCountFormatted (int cageCount, int cageCountTotal) {
		return string.Format("{0}/{1}", cageCount, cageCountTotal);		
	}
	
	private void UpdateAssassinationCounter () {
		float assassinationTokens = _hero.GetAssassinationTokens();
		
		foreach (AspectRatioFitter fitter in _assassinationCounterWrapper.GetComponentsInChildren<AspectRatioFitter>()) {
			
			Image fillerImage = fitter.transform.FindChild("_filler").GetComponent<Image>();
			
			// Tokens fill the icons in order: 1.5 tokens fill the first icon fully and the second
			// halfway, and leave the rest empty.
			if (assassinationTokens >= 1) {
				fillerImage.fillAmount = 1;
				assassinationTokens -= 1;
			}
			else if (assassinationTokens < 1 && assassinationTokens > 0) {
				fillerImage.fillAmount = assassinationTokens;
				assassinationTokens = 0;
			}
			else {
				fillerImage.fillAmount = 0;
			}
		}
	}
	
	
	//-------------
	// state-based
	
	private void ProcessGlobalInput() {
		if (Input.GetKeyDown(KeyCode.F1) && _state == STATE.TITLE_SCREEN) {
			_audioSources[1].Play();
			_state = STATE.PLAYING;
			
			_cameraController.enabled = true;
			_hero.enabled = true;
		}
	
		if (Input.GetKeyDown(KeyCode.F2)) {
			Reset();
		}
	
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
	}
	
	//--------------
	// callbacks

	public void OnCageDestroy () {
		_cageCount++;
	}
	
	//--------------
	// end state
	
	public void Reset() {
		// F2 on the title screen does nothing; otherwise the state returns to title and scene 0
		// reloads.
		if (_state != STATE.TITLE_SCREEN) {
			_state = STATE.TITLE_SCREEN;
			SceneManager.LoadScene(0);
		}
	}
	
	public void GameOver () {
		_state = STATE.GAME_OVER;
		_splashGameOver.SetActive(true);
	}
	
	public void Victory () {
		_state = STATE.VICTORY;
		_splashVictory.SetActive(true);
	}
	
	private enum STATE {TITLE_SCREEN, PLAYING, GAME_OVER, VICTORY}
	
	private STATE _state = STATE.TITLE_SCREEN;
	
	
	//------------------
	// misc
	
	[SerializeField]	private CameraController 	_cameraController;
	[SerializeField]	private GameObject 			_splashGameOver;
	[SerializeField]	private GameObject 			_splashVictory;
	[SerializeField]	private Hero 				_hero;
	[SerializeField]	private Transform 			_assassinationCounterWrapper;
	[SerializeField]	private Transform 			_cagesParent;
	
	[SerializeField]	private Text 				[] _timeLabels;
	[SerializeField]	private Text 				[] _friendLabels;
	
	private AudioSource  						[] _audioSources;
	
	private float 	_playTime;
	private int 	_cageCount;
	private int 	_cageCountTotal;
	
	
	//------------------
	// singleton
	
	public static GameManager Instance { get { return _instance; }}
	
	private static GameManager _instance;
}
