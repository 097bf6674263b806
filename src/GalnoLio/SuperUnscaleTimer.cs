/*
 * Runs the same countdown as SuperTimer but driven by Time.UnscaledDeltaTime, so it keeps running
 * while the time scale slows or stops the game. Value clamps to 0, OnComplete fires once per
 * countdown, and Clear cancels silently.
 */
using System;

using Nez;

namespace GalnoLio;

public class SuperUnscaleTimer : Component, IUpdatable
{
    private float value;

    public float Value
    {
        get => value;
        set => this.value = Math.Max(0, value);
    }

    public Action OnComplete;

    public SuperUnscaleTimer(Action onComplete = null)
    {
        OnComplete = onComplete;
    }

    public SuperUnscaleTimer(float value, Action onComplete)
    {
        this.Value = value;
        this.OnComplete = onComplete;
    }

    public void Update()
    {
        if (Value > 0)
        {
            value -= Time.UnscaledDeltaTime;
            if (value <= 0)
            {
                value = 0;
                OnComplete?.Invoke();
            }
        }
    }

    public void Clear()
    {
        value = 0;
    }
}
