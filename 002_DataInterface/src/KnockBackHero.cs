/*
 * Slides an object along z at constant speed for a set time and moves its hero's HP bar with it;
 * StartKnockBack enables the component, and FixedUpdate disables it when the time runs out.
 */
using UnityEngine;
using NordeRen.Scripts.FightHandler;

public class KnockBackHero : MonoBehaviour {

	
    private float _gravity = 40f;
    private float _speed = 0f;
    private float _destination = 0f;
    private float _duration = 0f;
    private HeroBehavior _heroBehavior;

    public void StartKnockBack(float duration, float dis, HeroBehavior hero)
    {
        // Example: dis 2 over a duration of 0.5 gives 4 units per second, toward positive z when
        // dis is positive.
        _speed = dis / duration;
        _duration = duration;
        _destination = this.transform.position.z + dis;
        this.enabled = true;
        _heroBehavior = hero;
    }

    private void SetPoisition(Vector3 position)
    {
        this.transform.position = position;

        //需要同时修改血条的取值

        Vector3 hp = _heroBehavior.HPBar.transform.position;

        _heroBehavior.HPBar.transform.position = new Vector3(hp.x, hp.y, position.z);
    }

    void FixedUpdate()
    {
        _duration -= Time.deltaTime;

        if (_duration <= 0f)
        {
            this.enabled = false;
        }
        else
        {
            float distance = _speed * Time.deltaTime;

            SetPoisition(new Vector3(transform.position.x, transform.position.y, transform.position.z + distance));
        }
    }
}
