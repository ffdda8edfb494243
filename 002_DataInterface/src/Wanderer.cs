/*
 * Moves a character over a spherical surface. Positions are kept as 2D points (x and world z) and
 * lifted onto a sphere of fixed center and radius each frame. A wanderer with no leader picks
 * random targets inside comfort-zone rectangles chosen by mode, walks to them and now and then
 * stops to rest, playing idle animations in a coroutine. A wanderer with a leader chases the
 * leader's current position and stops while the leader rests or is within 2 units. reset does
 * nothing until Start has run.
 */
using UnityEngine;
using System.Collections;

public class Wanderer : MonoBehaviour
{

    private Vector2 currentPos;
    private Vector2 targetPos;
    /// <summary>
    /// Each Vector4 is a rectangle given as x1, x2, y1, y2, where y is world z; e.g. zone 2 spans x
    /// 8 to 9 and z 45 to 46.
    /// </summary>
    private Vector4[] comfortZones = new Vector4[]
                                   { // x1, x2, y1, y2
                                    new Vector4(-26, -23, 45, 48), // 0
                                    new Vector4(-6, -2, 46, 49), // 1
                                    new Vector4(8, 9, 45, 46), // 2
                                    new Vector4(16, 17, 46, 47), // 3
                                    new Vector4(-20, -18, 42, 44), // 4
                                    new Vector4(-18, -16, 34, 36), // 5
                                    new Vector4(0, 3, 25, 27) // 6
                                   };
    public int randomSeed;
    /// <summary>
    /// For each index in comfortZones, lists the zones mode 1 may move to next. Zones 0–3 and 4–6
    /// form two separate chains, so with lastComfortZone starting at 0 a wanderer stays among zones
    /// 0 to 3.
    /// </summary>
    private int[][] adjacentComfortZones = new int[][]{
                                     new int[]{1}, // 0
                                     new int[]{ 0, 2 }, // 1
                                     new int[]{ 1, 3 }, // 2
                                     new int[]{ 2 }, // 3
                                     new int[]{ 5 }, // 4
                                     new int[]{ 4, 6 }, // 5
                                     new int[]{ 5 } // 6
                                   };
    private Vector4[] comfortZones2 = new Vector4[]
                                   { // x1, x2, y1, y2
                                    new Vector4(-45, -25, 30, 50) // 0
                                   };
    private Vector4[] comfortZones3 = new Vector4[]
                                   { // x1, x2, y1, y2
                                    new Vector4(40, 50, 43, 55) // 0
                                   };
    /// <summary>
    /// Sphere center and radius used by transformToSurface to turn a ground point into a surface
    /// point.
    /// </summary>
    private Vector3 center = new Vector3(4.1f, -81.5f, 43.5f);

    private float radius = 67.5f;


    public int lastComfortZone = 0;
    public int mode = 1;
    private bool resting = false;
    /// <summary>
    /// Counts moving frames since the last rest and drives the rest chance at the end of Update.
    /// </summary>
    private int chanceToRest = 0;
    private int[] IdleTriggerList =  new int[3];

    private HashIDs _hashID;
    private Animator _animator;

    public float moveSpeed = 3f;

    bool initialized = false;

    public Wanderer leader = null;

    public bool idleActionOn = true;

    // Use this for initialization

    void Start()
    {
        // Idle trigger ids come from HashIDs.Instance, while runBool is read from the HashIDs
        // component on the GameController object.
        IdleTriggerList[0] = HashIDs.Instance.Idle2;
        IdleTriggerList[1] = HashIDs.Instance.Idle3;
        IdleTriggerList[2] = HashIDs.Instance.Drink;
        GameObject gameController = GameObject.FindWithTag("GameController");
        _hashID = gameController.GetComponent<HashIDs>();
        _animator = this.gameObject.transform.Find("Model").GetComponent<Animator>();
        this.initialized = true;
        // Seeds Unity's shared Random, which affects every user of Random, not just this object.
        Random.seed = randomSeed;
        // reset returns early until initialized is set, so it has to come after the setup above.
        this.reset();
    }

    public bool GetResting()
    {
        return this.resting;
    }

    public Vector2 GetCurrentPos()
    {
        return this.currentPos;
    }

    public void reset()
    {
        if (!initialized) return;

        if (leader == null)
        {
            resting = false;
            // Two random picks: the first becomes the start position and the second the first
            // target, so the wanderer starts moving at once.
            randomPosition();
            currentPos = targetPos;
            randomPosition();
            _animator.SetTrigger(_hashID.runBool);
        }
        else
        {
            resting = false;
            // A follower starts 3 units back on both axes from the leader and heads for the
            // leader's position.
            currentPos = leader.GetCurrentPos();
            currentPos.x = currentPos.x - 3;
            currentPos.y = currentPos.y - 3;
            targetPos = leader.GetCurrentPos();
        }
    }

    void selectNewDestination()
    {
        randomPosition();
    }

    void randomPosition()
    {
        if (leader == null)
        {
            Vector4 zone = new Vector4(0, 0, 0, 0);

            if (mode == 1)
            {
                // Moves to a random neighbour of the last zone, e.g. from zone 1 to zone 0 or 2.
                int[] newZoneTargets = adjacentComfortZones[lastComfortZone];
                lastComfortZone = newZoneTargets[Random.Range(0, newZoneTargets.Length)];
                zone = comfortZones[lastComfortZone];

            }
            else if (mode == 2)
            {
                zone = comfortZones2[0];
            }
            else if (mode == 3)
            {
                zone = comfortZones3[0];
            }

            // Picks a uniform point in the rectangle, with x between zone.x and zone.y and the 2D
            // y between zone.z and zone.w; a mode other than 1 to 3 leaves the zone at zero,
            // giving the target (0, 0).
            targetPos = new Vector3(
                zone.x + (zone.y - zone.x) * Random.Range(0f, 1f),
                zone.z + (zone.w - zone.z) * Random.Range(0f, 1f)
            );
        }
        else
        {
            targetPos = leader.GetCurrentPos();
        }
    }


    Vector3 transformToSurface(Vector2 spot)
    {
        // Placing the point at the center's height makes d purely horizontal, so the surface
        // height above center.y is sqrt(r² − d²); e.g. a point 40.5 from the center gives
        // sqrt(4556.25 − 1640.25) = 54, so y = −81.5 + 54 = −27.5.
        Vector3 normal = new Vector3(spot.x, center.y, spot.y);
        Vector3 d = center - normal;
        float vlength = d.magnitude;
        float hlength = Mathf.Sqrt(radius * radius - vlength * vlength);
        return new Vector3(normal.x, normal.y + hlength, normal.z);
    }

    IEnumerator rest()
    {
        // Rests 3 to 6 s in total. While more than 2.5 s remain, it waits 1 to min(3, remaining −
        // 2) s and plays a random idle trigger, then waits out the rest; e.g. for 5 s it waits 2,
        // leaving 3, then exactly 1, leaving 2, then waits 2.
        float restTime = Random.Range(3f, 6f);
        while (restTime > 2.5f)
        {
            float maxIncTime = Mathf.Min(3, restTime - 2);
            float incTime = Random.Range(1f, maxIncTime);
            yield return new WaitForSeconds(incTime);
            restTime = restTime - incTime;
            _animator.SetTrigger(IdleTriggerList[Random.Range(0, IdleTriggerList.Length)]);
        }
        yield return new WaitForSeconds(restTime);
        // resting is cleared only at the end, so Update stays frozen for the whole rest.
        resting = false;
        _animator.SetTrigger(_hashID.runBool);
    }

    // Update is called once per frame
    void Update()
    {
        if (resting)
        {
            return;
        }

        if (leader != null)
        {
            // A follower stops and clears the run trigger while the leader rests or is within 2
            // units; otherwise it retargets the leader each frame.
            if (leader.GetResting())
            {
                _animator.ResetTrigger(_hashID.runBool);
                return;
            }
            else if ((leader.GetCurrentPos() - currentPos).magnitude < 2)
            {
                _animator.ResetTrigger(_hashID.runBool);
                return;
            }
            else
            {
                _animator.SetTrigger(_hashID.runBool);
                targetPos = leader.GetCurrentPos();
            }
        }
        // Moves at most moveSpeed units per second in the 2D plane, then lifts the point onto the
        // sphere.
        currentPos = Vector2.MoveTowards(currentPos, targetPos, Time.deltaTime * moveSpeed);
        Vector3 trans = transformToSurface(currentPos);
        // rot faces the direction of travel and rot2 tilts up toward the sphere normal. The z tilt
        // is mapped into −180..180 (e.g. 350 becomes −10), then scaled by the cosine of the
        // heading, and the x tilt is dropped, so the body leans with the surface as it turns.
        Vector3 rot = Quaternion.LookRotation(trans - this.gameObject.transform.localPosition).eulerAngles;
        Vector3 rot2 = Quaternion.FromToRotation(new Vector3(0, 1, 0), trans - center).eulerAngles;
        float rcos = Mathf.Cos(rot.y * Mathf.Deg2Rad);
        if (rot2.z > 180) rot2.z = rot2.z - 360;
        rot2.z = rot2.z * rcos;
        rot2.x = 0;
        this.gameObject.transform.localRotation = Quaternion.Euler(rot + rot2);
        this.gameObject.transform.localPosition = trans;

        // Within about 0.03 units of the target (squared distance below 0.001), a new destination
        // is picked.
        if ((currentPos - targetPos).sqrMagnitude < 0.001)
        {
            selectNewDestination();
        }

        // rest
        if (leader != null) return;
        // Only wanderers with no leader rest. After 1000 moving frames, every 100th frame rests
        // with chance chanceToRest/10000, e.g. 11% at frame 1100, rising by 1% per check until it
        // is certain at 10000.
        chanceToRest++;
        if (chanceToRest > 1000 && chanceToRest % 100 == 0)
        {
            if (Random.Range(0, 10000) < chanceToRest)
            {
                this.resting = true;
                this.chanceToRest = 0;
                // Clears the run trigger and starts the coroutine; Update returns early until rest
                // clears resting.
                _animator.ResetTrigger(_hashID.runBool);
                StartCoroutine(rest());
            }
        }
    }
}
