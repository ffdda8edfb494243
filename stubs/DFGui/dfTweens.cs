// Stands in for the Daikon Forge GUI (modified build): tweens. A playing tween advances on each Update of
// the host's loop (or Tick), computes its value and raises TweenCompleted when it ends; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public abstract class dfTweenPlayableBase : MonoBehaviour
{
    public event TweenNotification TweenCompleted;

    public string TweenName { get; set; }
    public bool IsPlaying { get; protected set; }

    public abstract void Play();
    public abstract void Stop();
    public abstract void Reset();
    public abstract void Tick(float deltaTime);

    protected void Update()
    {
        Tick(Time.deltaTime);
    }

    protected void RaiseTweenCompleted()
    {
        if (TweenCompleted != null) TweenCompleted(this);
    }
}

public abstract class dfTweenComponentBase : dfTweenPlayableBase
{
    private float elapsed;

    public float Length { get; set; } = 1f;
    public float StartDelay { get; set; }

    public override void Play()
    {
        elapsed = -StartDelay;
        IsPlaying = true;
        Evaluate(0f);
    }

    public override void Stop()
    {
        IsPlaying = false;
    }

    public override void Reset()
    {
        IsPlaying = false;
        elapsed = 0f;
        Evaluate(0f);
    }

    public override void Tick(float deltaTime)
    {
        if (!IsPlaying) return;
        elapsed += deltaTime;
        if (elapsed < 0f) return;
        float t = Length > 0f ? Mathf.Min(elapsed / Length, 1f) : 1f;
        Evaluate(t);
        if (t < 1f) return;
        IsPlaying = false;
        RaiseTweenCompleted();
    }

    protected abstract void Evaluate(float t);
}

public abstract class dfTweenComponent<T> : dfTweenComponentBase
{
    public T StartValue { get; set; }
    public T EndValue { get; set; }
    public T CurrentValue { get; private set; }

    /// <summary>
    /// Evaluate only stores the interpolated value in CurrentValue; no easing curve is applied and
    /// no component member is written. Daikon Forge's tweens, by contrast, ease the value and write
    /// it to the member bound through their Target.
    /// </summary>
    protected override void Evaluate(float t)
    {
        CurrentValue = Lerp(StartValue, EndValue, t);
    }

    protected abstract T Lerp(T a, T b, float t);
}

public class dfTweenFloat : dfTweenComponent<float>
{
    protected override float Lerp(float a, float b, float t) { return Mathf.Lerp(a, b, t); }
}

public class dfTweenVector2 : dfTweenComponent<Vector2>
{
    protected override Vector2 Lerp(Vector2 a, Vector2 b, float t) { return a + (b - a) * t; }
}

public class dfTweenVector3 : dfTweenComponent<Vector3>
{
    protected override Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
}

public class dfTweenRotation : dfTweenComponent<Quaternion>
{
    protected override Quaternion Lerp(Quaternion a, Quaternion b, float t)
    {
        if (a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
        var q = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
        float n = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
        return n > 0f ? new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n) : b;
    }
}

// Plays its Tweens together (the tweens on its own GameObject when the list is empty) and completes when
// all of them have stopped.
public class dfTweenGroup : dfTweenPlayableBase
{
    public List<dfTweenPlayableBase> Tweens = new List<dfTweenPlayableBase>();
    private readonly List<dfTweenPlayableBase> playing = new List<dfTweenPlayableBase>();

    public override void Play()
    {
        playing.Clear();
        if (Tweens.Count > 0) playing.AddRange(Tweens);
        else playing.AddRange(GetComponents<dfTweenComponentBase>());
        foreach (var t in playing) t.Play();
        IsPlaying = true;
    }

    public override void Stop()
    {
        foreach (var t in playing) t.Stop();
        IsPlaying = false;
    }

    public override void Reset()
    {
        foreach (var t in playing) t.Reset();
        IsPlaying = false;
    }

    public override void Tick(float deltaTime)
    {
        if (!IsPlaying) return;
        foreach (var t in playing) if (t.IsPlaying) return;
        IsPlaying = false;
        RaiseTweenCompleted();
    }
}
