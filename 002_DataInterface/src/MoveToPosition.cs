/*
 * Moves its transform toward a target in FixedUpdate and disables itself on arrival or stall.
 * StartMove sets up the straight mode, in which speed changes by a fixed amount each step. A
 * separate arc mode adds a rising-then-falling vertical offset for moveTime seconds.
 */
using UnityEngine;

public class MoveToPosition : MonoBehaviour
{
	private bool moveUp = true;

	private bool startMove;

	private Vector3 targetPos;

	private float speed;

	private bool finishedLuaCall;

	private int luaFunc;

	private float accelerate;

	private bool parabolaMove;

	private float verticalSpeed;

	private float gravity;

	private float moveTime;

	public void StartMove(float _speed, Vector3 _targetPos, float a)
	{
		this.startMove = true;
		this.targetPos = _targetPos;
		this.speed = _speed;
		this.accelerate = a;
		// The component enables itself here and disables itself when the move ends, so FixedUpdate
		// only does work during a move.
		base.enabled = true;
		this.parabolaMove = false;
	}

	private void FixedUpdate()
	{
		if (this.startMove)
		{
			if (this.parabolaMove)
			{
				if (this.moveTime <= 0f)
				{
					this.startMove = false;
					base.enabled = false;
					if (this.finishedLuaCall)
					{
						this.finishedLuaCall = false;
					}
				}
				else
				{
					Vector3 verticalOffset;
					// On the way up, vertical speed shrinks by gravity each step until it reaches
					// zero and the fall begins; on the way down it grows by gravity each step.
					if (!this.moveUp)
					{
						this.verticalSpeed += this.gravity * Time.deltaTime;
						float fallDistance = this.verticalSpeed * Time.deltaTime;
						verticalOffset = new Vector3(0f, -fallDistance, 0f);
					}
					else
					{
						float riseDistance = this.verticalSpeed * Time.deltaTime;
						this.verticalSpeed -= this.gravity * Time.deltaTime;
						verticalOffset = new Vector3(0f, riseDistance, 0f);
						if (this.verticalSpeed <= 0f)
						{
							this.moveUp = false;
						}
					}
					Vector3 nextPos = Vector3.MoveTowards(base.transform.position, this.targetPos, Time.deltaTime * this.speed) + verticalOffset;
					base.transform.LookAt(nextPos);
					base.transform.position = nextPos;
					this.moveTime -= Time.deltaTime;
				}
			}
			else
			{
				base.transform.position = Vector3.MoveTowards(base.transform.position, this.targetPos, Time.deltaTime * this.speed);
				// Speed changes by accelerate per step and never drops below zero; speed 5 with
				// accelerate -1 moves at 5, 4, 3, 2, 1 and then stops unless it has arrived.
				this.speed = Mathf.Max(0f, this.accelerate + this.speed);
				// Arrival means within about 0.032 units, a squared distance under 0.001, after
				// which the transform snaps to the target.
				if ((base.transform.position - this.targetPos).sqrMagnitude < 0.001f)
				{
					base.transform.position = this.targetPos;
					this.startMove = false;
					base.enabled = false;
					if (this.finishedLuaCall)
					{
						this.finishedLuaCall = false;
					}
				}
				else if (this.speed <= 0f)
				{
					this.startMove = false;
					base.enabled = false;
					this.finishedLuaCall = false;
				}
			}
		}
	}
}
