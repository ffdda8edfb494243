/*
 * Throws an object up along y and lets it fall back under a fixed gravity, keeping its hero's HP
 * bar z in step. Start records the resting height, and StartKnockUp sets the launch speed and
 * enables the component. FixedUpdate then rises until the speed reaches zero and falls until the
 * start height, where it snaps to that height and disables itself.
 */
using UnityEngine;
using NordeRen.Scripts.FightHandler;


public class KnockUpHero : MonoBehaviour 
{
    private float initPositionY = 0f;
    private bool isFalling = false;
    private float speed = 0f;
    private bool startMove = false;
    private float gravity = 40f;
    private float singleDuration = 0f;
    private HeroBehavior heroBehavior;


    void Start()
    {
        // Resting height for the landing check; it is captured once, so later knock-ups land at
        // this same y.
        initPositionY = this.transform.position.y;
    }

    public void StartKnockUp(float time, HeroBehavior hero)
    {
        singleDuration = time / 2f;
        // Example: time 1 gives singleDuration 0.5 and speed 0.5 × 40 / 2 = 10, which reaches zero
        // after 10 / 40 = 0.25 s of rising.
        speed = singleDuration * gravity / 2f;
        isFalling = false;
        startMove = true;
        heroBehavior = hero;
        this.enabled = true;
    }

    private void SetPoisition(Vector3 position)
    {
        this.transform.position = position;

        //需要同时修改血条的取值

        Vector3 hp = heroBehavior.HPBar.transform.position;

        heroBehavior.HPBar.transform.position = new Vector3(hp.x, hp.y, position.z);
    }

	
	void FixedUpdate () 
    {
        if (startMove)
        {
            float distance = speed * Time.deltaTime;

            if (isFalling)
            {
                if (this.transform.position.y <= initPositionY)
                {
                    SetPoisition(new Vector3(transform.position.x, initPositionY, transform.position.z));
                    startMove = false;
                    isFalling = false;
                    this.enabled = false;
                }
                else
                {
                    SetPoisition(new Vector3(transform.position.x, transform.position.y - distance, transform.position.z));
                }

                speed = speed + gravity * Time.deltaTime;
            }
            else
            {
                // When the upward speed runs out it is clamped to 0 and the next step starts
                // falling.
                if (speed <= 0)
                {
                    speed = 0;
                    isFalling = true;
                }

                SetPoisition(new Vector3(transform.position.x, transform.position.y + distance, transform.position.z));
                speed = speed - gravity * Time.deltaTime;
            }


        }
	}
}
