using UnityEngine;
using NordeRen.Scripts.FightHandler;

/// <summary>
/// Skill GameObject controller.
/// </summary>
public class SkillObjectController : MonoBehaviour 
{
    /// <summary>
    /// The target.
    /// 目标
    /// </summary>
    private HeroBehavior _target;

    /// <summary>
    /// The owner.
    /// 拥有者
    /// </summary>
    private HeroBehavior _owner;

    /// <summary>
    /// The target position.
    /// </summary>
    private Vector3 _targetPosition;

    /// <summary>
    /// The move speed.
    /// </summary>
    private float _moveSpeed;

    /// <summary>
    /// If moving.
    /// </summary>
    private bool _needMove = false;

    /// <summary>
    /// The type of the move.
    /// </summary>
    private MoveType _moveType;

    /// <summary>
    /// The vertical speed.
    /// </summary>
    private float _verticalSpeed;

    /// <summary>
    /// The gravity.
    /// </summary>
    public float gravity = 80f;

    /// <summary>
    /// The need move time.
    /// </summary>
    private float _needMoveTime;

    /// <summary>
    /// If is moveing up.
    /// </summary>
    private bool _moveUp;

    /// <summary>
    /// The horizontal direction.
    /// </summary>
    private Vector3 horizontalDir;

    /// <summary>
    /// Moves the distance.
    /// 移动到某一位置
    /// </summary>
    /// <param name='owner'>
    /// Owner.
    /// </param>
    /// <param name='moveDistance'>
    /// Move distance.
    /// </param>
    /// <param name='duration'>
    /// Duration.
    /// </param>
	public void MoveDistance(HeroBehavior owner, float moveDistance, float duration, MoveType moveType = MoveType.Horizontal)
    {
        _owner = owner;
        // Moves along world z only; a negative distance moves backward.
        _targetPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z + moveDistance);
        _target = null;
        // This is the distance, not a speed; zero distance makes the direction NaN.
        float speed = (_targetPosition - transform.position).magnitude;
        // Speed in units per second; e.g. 10 units over 0.5 s gives 20.
        _moveSpeed = speed / duration;
        horizontalDir = (_targetPosition - transform.position) / speed;
        _needMove = true;
        _moveType = moveType;
        _needMoveTime = duration;
    }

    /// <summary>
    /// Moves to target.
    /// 技能发射者移动到目标处
    /// </summary>
    /// <param name='owner'>
    /// Owner.
    /// </param>
    /// <param name='target'>
    /// Target.
    /// </param>
    /// <param name='duration'>
    /// Duration.
    /// </param>
	public void MoveToTarget(HeroBehavior owner, 
	    HeroBehavior target, float duration, 
	    MoveType moveType = MoveType.Horizontal)
    {
        _owner = owner;
        // Aims one unit above the target's pivot.
        _targetPosition = target.transform.position + new Vector3(0, 1f, 0);
        _target = target;
        float moveDistance = (_targetPosition - transform.position).magnitude;
        _moveSpeed = (_targetPosition - transform.position).magnitude / duration;
        horizontalDir = (_targetPosition - transform.position) / moveDistance;
        _needMove = true;
        //让武器面朝目标
        transform.LookAt(_targetPosition);
        _moveType = moveType;
        _needMoveTime = duration;
        if (_moveType == MoveType.Parabola)
        {
            // Initial upward speed so the rise lasts half the duration; e.g. duration 1 and
            // gravity 80 gives 40, reaching zero after 0.5 s.
            _verticalSpeed = duration * gravity / 2f;
            _moveUp = true;
        }
    }

    /// <summary>
    /// Clean up the object.
    /// </summary>
    private void CleanUp()
    {
        PoolManager.Instance.RecyclePooledObject(gameObject);
        // Moving stops only after recycling, so a pooled object reused later must be started again
        // with a Move call.
        _needMove = false;
    }

    /// <summary>
    /// Fixeds the update.
    /// </summary>
	private void FixedUpdate ()
    {
        // Checked every step, so death of the owner or target recycles the object mid-flight;
        // _owner must be set before the first FixedUpdate.
        if (_owner.Controller.Dead || (_target && _target.Controller.Dead))
        {
            //魔法移动途中目标死亡
            CleanUp();
        }
        else if (_needMove)
        {
            // Time-based, not position-based; the object is recycled when the duration runs out
            // whether or not it arrived.
            if (_needMoveTime <= 0)
            {
                //超过魔法传播时间
                CleanUp();
            }
            else
            {
                if (_moveType == MoveType.Horizontal)
                {
                    //直线
                    transform.position += horizontalDir * Time.deltaTime * _moveSpeed;
                }
                else if (_moveType == MoveType.Parabola)
                {
                    //抛物线
                    Vector3 verticalDir;
                    if (!_moveUp)
                    {
                        //下落阶段
                        _verticalSpeed += gravity * Time.deltaTime;
                        float verticalOffset = _verticalSpeed * Time.deltaTime;
                        verticalDir = new Vector3(0, -verticalOffset, 0);
                    }
                    else
                    {
                        //上升阶段
                        float verticalOffset = _verticalSpeed * Time.deltaTime;
                        _verticalSpeed -= gravity*Time.deltaTime;
                        verticalDir = new Vector3(0, verticalOffset, 0);
                        if (_verticalSpeed <= 0)
                        {
                            _moveUp = false;
                        }
                    }
                    //获得最终位置
                    Vector3 finalPosition = transform.position + horizontalDir*Time.deltaTime*_moveSpeed + verticalDir;
                    //让物体面朝最终位置
                    transform.LookAt(finalPosition);
                    //移动到最终位置
                    transform.position = finalPosition;
                }
                _needMoveTime -= Time.deltaTime;
            }
        }
	}
}
