/*
 * A bowling mini-game. The open animation's completion sets running. While running, Update counts
 * down and recomputes speedScore from the ball's angular velocity each frame. A hit, a miss or the
 * timeout stops the round. On every frame the three part-scores, each divided by 100, drive the
 * power bar. GetScore sums them, and GetPoints maps the sum to 1–3 points.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;


public class BowlerGame : MonoBehaviour
{

	public UnityEvent GameResult;

	public GameBall BowlerBall;
	public TMP_Text Countdown;
	public Animator Animator;
	public PowerBar PowerBar;
	public TMP_Text PowerupPoints;
	public TMP_Text PowerupPlus;

	readonly float MAX_ANGULAR_VELOCITY = 10;
	readonly float MIN_SPEED_SCORE = 3;
	readonly float MAX_SPEED_SCORE = 33;
    readonly float MAX_SCORE = 100;

	private float gameTime;
	private float speedScore;	// This is the score for the speed (angular velocity actually)
	private float hitScore;		// This is the score for hitting the target
	private float spinScore;	// This is the score for how off center the hit was

	private bool running;

    /// <summary>
    /// Zeroing the scores and the bar here makes the next Begin start clean.
    /// </summary>
    public void Hide() {
		gameObject.SetActive(false);
		running = false;
		speedScore = 0;
		hitScore = 0;
		spinScore = 0;
		gameTime = 0;

		PowerBar.Green = 0f;
        PowerBar.Yellow = 0f;
        PowerBar.Red = 0f;

    }

    // Common methods -------------------------------------

    public void Begin() {

		Debug.Log("BowlerGame - Begin");
		Countdown.text = "5";
		
		gameObject.SetActive(true);
		PowerupPoints.text = "";
		PowerupPlus.text = "";


		// This overrides any Animator assigned in the inspector with the one on this GameObject.
		Animator = GetComponent<Animator>();
		Animator.SetBool("OPEN", true);

		BowlerBall.Reset();
    }

    public void OnTargetHit() {

		if (running) {
			Debug.Log("BowlerGame - OnTargetHit");

			// A hit doubles the speed contribution. spinScore scales the target distance by 33.
			hitScore = speedScore;
			spinScore = BowlerBall.GetTargetDistance() * MAX_SPEED_SCORE;

			Animator.SetBool("TARGET", true);

			PowerupPlus.text = "+";
			PowerupPoints.text = GetPoints().ToString();

			running = false;
		}
    }


    public void OnTargetMiss() {

		if (running) {

			Debug.Log("BowlerGame - OnTargetMiss");
			PowerupPlus.text = "+";
			PowerupPoints.text = GetPoints().ToString();

			Animator.SetBool("OPEN", false);

			hitScore = 0;
			spinScore = 0;


			running = false;
		}
    }

    private void CalculateSpeedScore()
    {

        float angularVelocity = BowlerBall.GetAngularVelocity();
        if (angularVelocity > MAX_ANGULAR_VELOCITY) {
            angularVelocity = MAX_ANGULAR_VELOCITY;
        }

        // The velocity is clamped to 10 and scaled to 0–33, with a floor of 3; for example 5 gives
        // 16.5.
        speedScore = angularVelocity * MAX_SPEED_SCORE / MAX_ANGULAR_VELOCITY;

        if (speedScore < MIN_SPEED_SCORE) {
            speedScore = MIN_SPEED_SCORE;
        }

    }

    public void Update() {

		if (running) {

			gameTime += Time.deltaTime;

			// Truncation shows 5 right after start, and secondsLeft reaches 0 once gameTime passes
			// 5.
			int secondsLeft = (int)(6 - gameTime);
			Countdown.text = secondsLeft.ToString();

			CalculateSpeedScore();

			if (secondsLeft == 0) {
				Debug.Log("BowlerGame - TIMEOUT");
				
				Animator.SetBool("OPEN", false);

				PowerupPlus.text = "+";
				PowerupPoints.text = GetPoints().ToString();

				running = false;
			}

		}

        PowerBar.Green = speedScore / MAX_SCORE;
        PowerBar.Yellow = hitScore / MAX_SCORE;
        PowerBar.Red = spinScore / MAX_SCORE;
    }





	// Animator Events -------------------------------------

	public void OnOpenAnimationCompleted()
	{
		Debug.Log("BowlerGame - OnOpenAnimationCompleted");

		running = true;
	}

	public void OnCloseAnimationCompleted()
	{
		Debug.Log("BowlerGame - OnCloseAnimationCompleted");
		GameResult.Invoke();
		Hide();
	}


	public int GetPoints() {

		float score = GetScore();

		if (score < 0.33) {
			return 1;
		} else if (score < 0.66) {
			return 2;
		} else {
			return 3;
		}
	}


	public float GetScore() {

		Debug.Log("SCORE: " + hitScore + " [" + spinScore  + "] " + speedScore);
	
		// For example, speed 33, hit 33 and spin 10 give 0.76, which is 3 points; a miss with
		// speed 20 gives 0.2, which is 1 point.
		return (hitScore + spinScore + speedScore) / 100;
	}

}
