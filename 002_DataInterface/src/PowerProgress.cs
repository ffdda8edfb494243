using UnityEngine;

/// <summary>
/// Moves an ally's head along the fight power line: at progress p it sits p * totalLength from the
/// line's start. SetTargetProgress slides it there, InstantSetProgress jumps.
/// </summary>
public class PowerProgress : MonoBehaviour
{
    public int totalLength;
    // Share of the line covered per second while sliding.
    public float speed = 1f;

    private dfControl _control;
    private float _progress;
    private float _target;

    void Awake()
    {
        _control = GetComponent<dfControl>();
    }

    public void SetTargetProgress(float progress)
    {
        _target = progress;
    }

    public void InstantSetProgress(float progress)
    {
        _target = progress;
        _progress = progress;
        Apply();
    }

    void Update()
    {
        if (_progress == _target)
        {
            return;
        }
        float step = speed * Time.deltaTime;
        _progress = _progress < _target ? Mathf.Min(_progress + step, _target) : Mathf.Max(_progress - step, _target);
        Apply();
    }

    void Apply()
    {
        Vector3 p = _control.RelativePosition;
        _control.RelativePosition = new Vector3(_progress * totalLength, p.y, p.z);
    }
}
