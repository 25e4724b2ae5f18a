/*
 * A timing mini-game. Begin opens the animator, and OnOpenAnimationCompleted starts the ball
 * bouncing between PREPARE_DOWN and PREPARE_UP. About one second later the ball shoots along x. A
 * click during SHOOT scores by how far the ball got, while an overshoot scores the minimum. Close
 * splits the score across the power bar, shows the points and starts the close animation, whose
 * completion event invokes GameResult and hides the game.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;

public class BatterGame : MonoBehaviour
{
	
	public UnityEvent GameResult;

	public Animator Animator;
	public GameObject Ball;
	public GameObject HitZone;
    public GameObject EndZone;
	public PowerBar PowerBar;

	public float BounceTime;
	public float ShotSpeed;
	public Vector3 StartPosition;
	public float EndPosition;

	public GameObject Powerup;
	public TMP_Text PowerupPoints;

	private enum State {
        IDLE, PREPARE_DOWN, PREPARE_UP, SHOOT, DONE
    }

	private Vector3 shotStartPosition;
	private float currentShotSpeed;
	private float stateTime;
	private float shotTime;
	private float score;


	private State state;


	public void Hide() {
		gameObject.SetActive(false);
	}


    public void OnMouseDown() {

		Debug.Log("OnMouseDown");
		
		if (state == State.SHOOT) {
			// Score is the ball's x as a fraction of EndPosition, with a floor of 0.1; for example
			// x=3 and EndPosition=10 give 0.3, which is 1 point.
			score = (Ball.transform.localPosition.x - 0) / (EndPosition - 0);
			if (score < 0.1) {
				score = 0.1f;
			}
			Close();
		}

	}

	private void Close() {
		state = State.DONE;

		// Update powerup bar
        float remaining = score;
        float part = 0.3333f;

        // The score fills the bar in thirds. A score of 0.5 gives Green 0.3333, Yellow 0.1667 and
        // Red 0, while 0.9 gives 0.3333, 0.3333 and 0.2334.
        PowerBar.Green = remaining < part ? remaining : part;
        remaining -= PowerBar.Green;

        PowerBar.Yellow = remaining < part ? remaining : part;
        remaining -= PowerBar.Yellow;

        PowerBar.Red = remaining;

        // Update powerup text
		Powerup.SetActive(true);
		PowerupPoints.text = GetPoints().ToString();

		Animator.SetBool("OPEN", false);
	}

	public int GetPoints() {

		if (score < 0.33) {
			return 1;
		} else if (score < 0.66) {
			return 2;
		} else {
			return 3;
		}

	}



	// Common methods -------------------------------------

	public void Begin() {

		// Begin leaves the state IDLE. The bounce only starts when the open animation reports
		// completion.
		stateTime = 0f;
		shotTime = 0f;

		gameObject.SetActive(true);
		state = State.IDLE;

		Animator.SetBool("OPEN", true);
		Animator.ResetTrigger("PREPARE");

		Powerup.SetActive(false);

		Ball.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
		Ball.transform.localPosition = new Vector3(StartPosition.x, 0, StartPosition.z);
	}

	void Update()
	{
		stateTime += Time.deltaTime;

		switch(state) {
			case State.IDLE:
				StateIdle();
				break;
			case State.PREPARE_DOWN:
				StatePrepareDown();
				break;
			case State.PREPARE_UP:
				StatePrepareUp();
				break;
			case State.SHOOT:
				StateShoot();
				break;
			case State.DONE:
				StateDone();
				break;
			default:
				break;
		}
	}

	private void StateDone() {


	}

	private void StateShoot() {

		// The position is linear in stateTime, which StartShot reset to zero when the shot began.
		float x = shotStartPosition.x + (currentShotSpeed * stateTime);
		Ball.transform.localPosition = new Vector3(x, shotStartPosition.y, shotStartPosition.z);

		if (x > EndPosition) {
			score = 0.1f;
			Close();
		}
	}

	private bool StartShot() {

		// shotTime counts down across both bounce states, so the shot fires mid-bounce at whatever
		// height the ball has reached.
		shotTime -= Time.deltaTime;
		if (shotTime < 0) {
			// The speed is random, from ShotSpeed up to 4/3 of ShotSpeed.
			currentShotSpeed = UnityEngine.Random.Range(ShotSpeed, ShotSpeed + (ShotSpeed / 3));
			shotStartPosition = StartPosition;
			stateTime = 0;
			state = State.SHOOT;
			return true;
		}

		return false;
	}

	private void StatePrepareDown() {

		if (StartShot()) {
			return;
		}

		if (stateTime > BounceTime) {
			// Subtracting instead of zeroing carries the leftover time, so the bounce phase
			// doesn't drift.
			stateTime -= BounceTime;
			state = State.PREPARE_UP;
			return;
		}

		// y runs from +StartPosition.y down to -StartPosition.y over one BounceTime; with y=1 and
		// BounceTime=0.5, a stateTime of 0.25 gives y=0.
		float y = StartPosition.y - (StartPosition.y * 2 * stateTime / BounceTime);
		Ball.transform.localPosition = new Vector3(StartPosition.x, y, StartPosition.z);
	}

	private void StatePrepareUp() {
	
		if (StartShot()) {
			return;
		}

		if (stateTime > BounceTime) {
			stateTime -= BounceTime;
			state = State.PREPARE_DOWN;
			return;
		}

		float y = (-StartPosition.y) + (StartPosition.y * 2 * stateTime / BounceTime);
		Ball.transform.localPosition = new Vector3(StartPosition.x, y, StartPosition.z);
	}

	private void StateIdle() {

	}

	// Animator Events -------------------------------------

	public void OnOpenAnimationCompleted()
	{
		Debug.Log("BatterGame - OnOpenAnimationCompleted");

		state = State.PREPARE_DOWN;
		// Starting at half a BounceTime puts the ball at y=0, midway through its downward sweep.
		stateTime = 0.5f * BounceTime;
		shotTime = 1;
		Animator.SetTrigger("PREPARE");
	}

	public void OnCloseAnimationCompleted()
	{
		Debug.Log("BatterGame - OnCloseAnimationCompleted");
		GameResult.Invoke();
		Hide();
	}

	public float GetScore() 
	{
		return score;
	}

}
