/*
 * Computes per-frame offsets for shake effects. The caller creates an effect, calls Update with
 * each frame's delta time and applies the returned offset until isDone is set. The base class
 * tracks elapsed time and the fraction of length passed, and scales intensity by an animation
 * curve at that fraction. Each subclass calls the base Update first and then shapes its offset
 * from strength.
 */
#region Shake Effect Base Class

using UnityEngine;

public class ShakeEffect : IShakeEffect
{
    public float t                   { get; protected set; }
    public bool isDone               { get; protected set; }

    public float length              { get; protected set; }
    public float intensity           { get; protected set; }
    public System.Action callback    { get; protected set; }
    public AnimationCurve curve      { get; protected set; } 

    protected float ratio            { get; private set; }
    /// <summary>
    /// Half the intensity, scaled by the curve at the elapsed fraction; for example, intensity 4
    /// and a curve value of 0.5 give 1.
    /// </summary>
    protected float strength         { get { return intensity / 2 * curve.Evaluate(ratio); } }

    public ShakeEffect(float l, float i, System.Action c)
    {
        length = l;
        intensity = i;
        callback = c;

        SetAnimationCurve(null);
    }

    public virtual Vector2 Update(float dt)
    {
        t += dt;
        ratio = t / length;

        // Finished runs on every Update once t reaches length, so the callback fires again on each
        // call until the caller stops updating.
        if(t >= length)
        {
            Finished();
        }

        return Vector2.zero;
    }

    public void SetAnimationCurve(AnimationCurve newCurve)
    {
        // Null selects a default curve whose two keys are both at time 0 with value 1.
        if(newCurve == null)
            curve = AnimationCurve.Linear(0, 1, 0, 1);
        else
            curve = newCurve;
    }

    private void Finished()
    {
        isDone = true;
        if(callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Manually stop the ShakeEffect.
    /// </summary>
    public void Stop()
    {
        // Unlike reaching the end of length, this does not run the callback.
        isDone = true;
    }
}
#endregion

#region Basic Shake Effect

public class BasicShakeEffect : ShakeEffect
{
    public BasicShakeEffect(float l, float i, System.Action c)
        : base(l, i, c)
    {
    }

    public override Vector2 Update(float dt)
    {
        base.Update(dt);

        // A random direction within the unit circle, scaled by dt, so the jitter stays in
        // proportion to frame time.
        Vector2 s = (UnityEngine.Random.insideUnitCircle * strength * dt);

        return s;
    }
}
#endregion

#region Directional Shake Effect

public class DirectionalShakeEffect : ShakeEffect
{
    public Direction direction;
    private int s = 1;

    //used for converting unit sizes to screen pixel sizes.
    private float screenToWorldRatio;

    public DirectionalShakeEffect(Direction d, float l, float i, System.Action c, Camera baseCam)
        : base(l, i, c)
    {
        direction = d;

        // Determine world-to-pixel ratio from the camera height.
        float screenWidth = (baseCam.orthographicSize * 2); //camera in world units assuming orthographic.
        float pixelWidth = (baseCam.pixelHeight);     //camera in screen pixels.
        // World units per screen pixel, so strength acts in pixels. Assumes an orthographic
        // camera: size 5 on a 1080-pixel-high view gives 10/1080, about 0.0093.
        screenToWorldRatio = screenWidth / pixelWidth;
    }

    public override Vector2 Update(float dt)
    {
        base.Update(dt);

        // The sign flips on every Update, so the offset swings back and forth along one axis;
        // unlike the other effects, it is not scaled by dt.
        s *= -1;

        float mag = 0.0f;
        mag = screenToWorldRatio * s * strength;
        Vector2 r = Vector2.zero;
        if (direction == Direction.Horizontal)
        {
            r = (Vector2.right) * mag;
        }
        else
        {
            r = (Vector2.up) * mag;
        }
        return r;
    }
}
#endregion

#region Intermittent Shake Effect

public class IntermittentShakeEffect : ShakeEffect
{
    private float shakeTime;
    private float period;

    public IntermittentShakeEffect(float shake, float delay, float l, float i, System.Action c)
        : base(l, i, c)
    {
        shakeTime = shake;
        // Example: shake 0.2 and delay 0.3 give a period of 0.5. At t 0.65 the remainder 0.15 is
        // within 0.2, so it shakes; at t 0.8 the remainder 0.3 is not.
        period = shakeTime + delay;
    }

    public override Vector2 Update(float dt)
    {
        base.Update(dt);

        if (((t % period) <= shakeTime))
        {
            Vector2 s = (UnityEngine.Random.insideUnitCircle * strength * dt);

            return s;
        }
        else
        {
            return Vector2.zero;
        }
    }
}
#endregion
