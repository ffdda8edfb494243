/*
 * Declares tuning fields for height offset, gravity and squared arrival distance, plus private
 * movement state, with no methods of its own.
 */
using UnityEngine;

public class MoveToTarget : MonoBehaviour
{
	public float heightOffset = 1.5f;

	public float gravity = 1f;

	public float sqrDistanceThrehold = 0.01f;

	private int moveSpeed = 10;

	private GameObject target;

	private int luaFuncRef;

	private Vector3 dir;

	private bool isUp;

	private float upSpeed;

	private float initUpSpeed;

	private Vector3 targetPoint;

	private bool dontDestroy;
}
