/*
 * Moves an enemy between three states: patrolling a span centered on its start position, chasing
 * the hero, and walking back to the patrol path. Trigger callbacks drive the states: an unhidden
 * hero in range tints the sprite red and starts a chase, while a hidden or departing hero clears
 * the target. LateUpdate turns the sprite toward its movement and destroys the enemy once Kill has
 * spawned blood and flagged it.
 */
using UnityEngine;

public class Enemy : Attackable {

	void Start () {
		_spriteRenderer = GetComponent<SpriteRenderer>();
		
		_startPosition = transform.position;
		_previousPosition = transform.position;	

		// Starts the enemy at a random point of its patrol loop instead of at its left end.
		if (_randomStartPatrolPosition)
			_patrolTimer = UnityEngine.Random.Range(0f, 1f);
	}
	
	void Update () {

		float movementSpeed = 0f;
		switch (_state) {
			case STATE.CHASING:
				// Chase speed is scaled by a curve read at the seconds since the chase began.
				movementSpeed = Time.deltaTime * _movementSpeed * _chaseCurve.Evaluate(Time.time - _targetStart);
				
				transform.position = Vector3.MoveTowards(transform.position, _target.position, movementSpeed);
				break;
			case STATE.RETURNING_TO_PATROL: 
				movementSpeed = Time.deltaTime * _movementSpeed;
				
				Vector3 position = GetTargetPatrolPosition();
				
				transform.position = Vector3.MoveTowards(transform.position, position, movementSpeed);
				
				float relativeDistance = Vector3.Distance(transform.position, position);
				
				if (relativeDistance < 0.01f)
					_state = STATE.PATROLLING;
				break;
			case STATE.PATROLLING: 
				// The timer is a 0 to 1 fraction of the loop. With width 1 and speed 1 it advances
				// 1 per second, and subtracting its integer part wraps 1.2 to 0.2.
				_patrolTimer += (Time.deltaTime / _patrolWidth) * _movementSpeed;
				_patrolTimer -= (int) _patrolTimer;
				
				transform.position = GetTargetPatrolPosition();
				break;
		};
		
	}
	
	private Vector3 GetTargetPatrolPosition () {
		// The first half of the loop goes left to right and the second half goes back; timer 0.25
		// is the centre heading right, and 0.75 is the centre heading left.
		if (_patrolTimer < 0.5f)
			return Vector3.Lerp(GetPatrolLeft(), GetPatrolRight(), _patrolTimer * 2);
		else
			return Vector3.Lerp(GetPatrolRight(), GetPatrolLeft(), (_patrolTimer - 0.5f) * 2);
	}
	
	void LateUpdate () {
		Vector3 movementDirection = transform.position - _previousPosition;

		// A scale of -1 on x mirrors the sprite when moving right; no movement keeps the last
		// facing.
		if (Mathf.Approximately(movementDirection.x, 0)) {
			/* no movement */
		}
		else if (movementDirection.x > 0) {
			transform.localScale = new Vector3(-1, 1, 1);
		}
		else if (movementDirection.x < 0) {
			transform.localScale = new Vector3(1, 1, 1);
		}
		
		_previousPosition = transform.position;
		
		if (_flaggedForKill) {
			Destroy(gameObject);
		}
	}
	
	void OnDrawGizmos () {
		
		Vector3 leftEndPoint = transform.position;
		Vector3 rightEndPoint = transform.position;

		// In play mode the enemy has moved, so the line is drawn around the stored start position.
		if (Application.isPlaying) {
			leftEndPoint = _startPosition;
			rightEndPoint = _startPosition;
		}
		
		leftEndPoint.x -= _patrolWidth;
		rightEndPoint.x += _patrolWidth;
		
		Gizmos.color = Color.red;
		Gizmos.DrawLine(leftEndPoint, rightEndPoint);
	}
	
	void OnTriggerStay2D (Collider2D other) {
	
		bool hero = other.CompareTag("Player");
		if (hero) {
			Hero heroComponent = other.GetComponent<Hero>();
			if (heroComponent.IsHidden()) {
				_spriteRenderer.color = Color.white;
				_target = null;
				
				if (_state == STATE.CHASING)
					SetState(STATE.RETURNING_TO_PATROL);
			} else {
				_spriteRenderer.color = Color.red;
				// Enemies with zero patrol width never start chasing, and the target check resets
				// the chase clock only when the hero is first seen.
				if (!_target && !Mathf.Approximately(_patrolWidth, 0)) {
					_targetStart = Time.time;
					SetState(STATE.CHASING);
				}
				_target = heroComponent.transform;
			}
		}
	}
	
	void OnTriggerExit2D (Collider2D other) {
		bool hero = other.CompareTag("Player");
		if (hero) {
			_spriteRenderer.color = Color.white;
			_target = null;
			SetState(STATE.RETURNING_TO_PATROL);
		}
	}
	
	private void SetState (STATE state) {
		if (state != _state) {
			_state = state;
		}
	}
	
	private Vector3 GetPatrolLeft () {
		Vector3 patrolLeft = _startPosition;
		patrolLeft.x -= _patrolWidth;
		
		return patrolLeft;
	}
	
	private Vector3 GetPatrolRight () {
		Vector3 patrolRight = _startPosition;
		patrolRight.x += _patrolWidth;
		
		return patrolRight;
	}
	
	public override void Kill () {
		Object blood = Resources.Load("Blood");
		
		int bloodAmount = Random.Range(10, 20);
		for (int i = 0; i < bloodAmount; i++) {
			Instantiate(blood, transform.position, Quaternion.identity);
		}
		
		_flaggedForKill = true;
	}
	
	private enum STATE {PATROLLING, CHASING, RETURNING_TO_PATROL}
	
	private STATE _state = STATE.PATROLLING;
	
	[SerializeField] private bool _randomStartPatrolPosition;
	
	[SerializeField] private float _patrolWidth = 1.0f;
	[SerializeField] private float _movementSpeed = 1.0f;

	[SerializeField] private AnimationCurve _chaseCurve;
	
	private bool _flaggedForKill;
	
	private float _targetStart;
	
	private float _patrolTimer;
	
	private Vector3 _previousPosition;
	
	private Vector3 _startPosition;
	
	private SpriteRenderer _spriteRenderer;
	private Transform _target;
}
