/*
 * Keeps heroes on the same side from overlapping during a fight by nudging each one along x away
 * from a same-side neighbour it touches. Start gives the object a trigger sphere and a
 * gravity-free Rigidbody so the trigger callbacks fire, and those callbacks fill and empty the
 * solve list with same-side heroes only. FixedUpdate reads that list on each physics step and runs
 * a small state machine. In Normal it steps away from the first living neighbour through
 * AdjustPosition, which only moves while the hero's FSM is approaching or retreating. Past nxEdge
 * or pxEdge it parks in an edge state that stops movement until ResetSolveList.
 */
using UnityEngine;
using System.Collections.Generic;
using NordeRen.Scripts.FightHandler;


public class HeroMovement : MonoBehaviour
{
    /// <summary>
    /// Edge states are entered from Normal when x passes nxEdge or pxEdge, and the two Return
    /// states head back toward xCenter.
    /// </summary>
    public enum AdjustState
    {
        PXEdge,
        NXEdge,
        Normal,
        ReturnFormNEdge,
        ReturnFormPEdge
    }

    public enum AdjustDir
    {
        positiveX,
        negativeX,
        None
    }

    /// <summary>
    /// Bounds on x, checked only in the Normal state; pxEdge has no initializer, so it is 0 unless
    /// set elsewhere.
    /// </summary>
    public float nxEdge = -4.5f;
    public float pxEdge;
    /// <summary>
    /// Target x for the Return states; being within 0.1 units of it counts as arrived.
    /// </summary>
    public float xCenter = -1f;

    public bool showStatus = false;
    private FightProcess _fightProcess;

    public HeroBehavior CurrentBehavior { get; set; }

    public HeroController Controller { get; set; }

    private AdjustState _currentState = AdjustState.Normal;


    public AdjustState CurrentAdjustState
    {
        get
        {
            return _currentState;
        }
        set
        {
            _currentState = value;
        }
    }


    private AdjustDir _currentDir = AdjustDir.None;

    public AdjustDir CurrentAdjustDir
    {
        get
        {
            return _currentDir;
        }
        set
        {
            _currentDir = value;
        }
    }

    /// <summary>
    /// Holds the same-side heroes whose triggers currently overlap this one, with no duplicates;
    /// their order decides which neighbour Normal steps away from.
    /// </summary>
    private List<HeroMovement> _solveList = new List<HeroMovement>();

    public List<HeroMovement> SolveList
    {
        get
        {
            return _solveList;
        }
        set
        {
            _solveList = value;
        }
    }

    /// <summary>
    /// Units per second; at a 0.02 s physics step one adjustment moves 0.02 along x.
    /// </summary>
    private float _adjustSpeed = 1f;

    void Start()
    {
        // An existing collider is kept as it is; only a newly added one gets the 0.5 radius, the
        // raised centre and the trigger flag.
        SphereCollider collider = this.gameObject.GetComponent <SphereCollider>();

        if (collider == null)
        {
            collider = this.gameObject.AddComponent<SphereCollider>();
            collider.radius = 0.5f;
            collider.center = new Vector3(0f, 0.5f, 0f);
            collider.isTrigger = true;
        }

        // Unity only reports trigger contacts when a Rigidbody is involved, so one is added if
        // absent.
        Rigidbody ridigBody = this.gameObject.GetComponent<Rigidbody>();

        if (ridigBody == null)
        {
            ridigBody = this.gameObject.AddComponent<Rigidbody>();
        }

        //I think the adjust system is conficting with gravity system
        ridigBody.useGravity = false;

        // If no object carries the tag, _fightProcess stays null and FixedUpdate skips its
        // fight-running check.
        GameObject fightControllerObject = GameObject.FindWithTag("FightController");

        if (fightControllerObject != null)
        {
            _fightProcess = fightControllerObject.GetComponent<FightProcess>();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject != null)
        {
            HeroMovement heroMovement = other.gameObject.GetComponent<HeroMovement>();

            // Both objects need Controller assigned here; heroes on the other side are ignored,
            // and the loop keeps a hero from being listed twice.
            if (heroMovement != null &&
                heroMovement.Controller.IsDefender == this.Controller.IsDefender)
            {
                int count = _solveList.Count;
                for(int ii = 0; ii < count; ii++)
                {
                    if (_solveList[ii] == heroMovement)
                    {
                        return;
                    }
                }
                _solveList.Add(heroMovement);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject != null)
        {
            HeroMovement heroMovement = other.gameObject.GetComponent<HeroMovement>();
            
            if (heroMovement != null &&
                heroMovement.Controller.IsDefender == this.Controller.IsDefender)
            {
                // Remove does nothing when the hero was never listed.
                _solveList.Remove(heroMovement);
            }
        }
        
    }


    /// <summary>
    /// The direction is stored even when no move happens; a move only happens while the FSM's
    /// active state is ApproachTarget or RetreatFromTarget, and StartMove is called on each such
    /// step.
    /// </summary>
    void AdjustPosition(AdjustDir dir)
    {
        Vector3 position = this.transform.position;

        _currentDir = dir;

        if (Controller.FSM != null && Controller.FSM.ActiveState != null)
        {
            StateDef stateDef = Controller.FSM.ActiveState.GetStateDef();

            if (stateDef == StateDef.ApproachTarget ||
                stateDef == StateDef.RetreatFromTarget)
            {
                CurrentBehavior.StartMove();

                if (_currentDir == AdjustDir.negativeX)
                {
                    this.transform.position = new Vector3(position.x - _adjustSpeed * Time.deltaTime, position.y, position.z);
                }
                else if (_currentDir == AdjustDir.positiveX)
                {
                    this.transform.position = new Vector3(position.x + _adjustSpeed * Time.deltaTime, position.y, position.z);
                }
            }
        }
    }

    void FixedUpdate()
    {
        // While a found fight process is not running, or the hero cannot move or is paused,
        // nothing changes, including the adjust state.
        if(_fightProcess != null && !_fightProcess.IsProcessOn)
        {
            return;
        }

        if (Controller.GetMoveSpeed() <= 0 || Controller.Pause)
        {
            return;
        }

        Vector3 currentStatePosition = this.transform.position;

        // With no overlap the hero stops unless it is approaching its target, and the direction is
        // reset to None.
        if (_solveList.Count <= 0)
        {
            if(Controller.FSM.ActiveState != null &&
                Controller.FSM.ActiveState.GetStateDef() != StateDef.ApproachTarget)
            {
                CurrentBehavior.StopMove();
            }
            _currentDir = AdjustDir.None;

            return;
        }

        switch (_currentState)
        {
            case AdjustState.ReturnFormNEdge:
                {
                    // Example: with xCenter -1 and x at -1.05 the gap is 0.05, under 0.1, so the
                    // state returns to Normal.
                    if(Mathf.Abs(currentStatePosition.x - xCenter) < 0.1f || _solveList.Count > 0)
                    {
                        _currentState = AdjustState.Normal;
                    }
                    else
                    {
                        AdjustPosition(AdjustDir.positiveX);
                    }
                }
                break;

            case AdjustState.ReturnFormPEdge:
                {
                    if (Mathf.Abs(currentStatePosition.x - xCenter) < 0.1f || _solveList.Count > 0)
                    {
                        _currentState = AdjustState.Normal;
                    }
                    else
                    {
                        AdjustPosition(AdjustDir.negativeX);
                    }
                }
                break;

            case AdjustState.PXEdge:
            case AdjustState.NXEdge:
                {
                    // Only ResetSolveList or the public CurrentAdjustState setter leaves an edge
                    // state; until then the hero is stopped on every step.
                    CurrentBehavior.StopMove();
                }
                break;


            case AdjustState.Normal:
                {
                    // Edge checks come before neighbour avoidance: with nxEdge -4.5, x at -4.6
                    // enters NXEdge without moving.
                    if (currentStatePosition.x <= nxEdge)
                    {
                        _currentState = AdjustState.NXEdge;
                    }
                    else if (currentStatePosition.x >= pxEdge)
                    {
                        _currentState = AdjustState.PXEdge;
                    }
                    else
                    {
                        HeroMovement heroMovement = null;

                        // Dead heroes stay listed until SolveDead or a trigger exit removes them,
                        // so the first living one in list order is picked.
                        int count = _solveList.Count;
                        for (int ii = 0; ii < count; ii++)
                        {
                            if (!_solveList[ii].Controller.Dead)
                            {
                                heroMovement = _solveList[ii];
                                break;
                            }
                        }

                        if (heroMovement != null)
                        {
                            // Steps away from the neighbour: if it is to the right, move toward
                            // negative x; at equal x the hero moves toward positive x.
                            if (heroMovement.transform.position.x > currentStatePosition.x)
                            {
                                AdjustPosition(AdjustDir.negativeX);

                            }
                            else
                            {
                                AdjustPosition(AdjustDir.positiveX);
                            }
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Removes a hero from the list without waiting for a trigger exit.
    /// </summary>
    public void SolveDead(HeroMovement movement)
    {
        _solveList.Remove(movement);
    }

    /// <summary>
    /// Also returns the state to Normal, which frees a hero parked at an edge.
    /// </summary>
    public void ResetSolveList()
    {
        _solveList.Clear();
        _currentState = AdjustState.Normal;
    }
}
