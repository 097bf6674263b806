/*
 * Counts Value down by scaled frame time and calls OnComplete once when it reaches zero. Setting
 * Value clamps negatives to 0 and starts a new countdown. Clear stops it without calling
 * OnComplete.
 */
using System;

using Nez;

namespace GalnoLio;

public class SuperTimer : Component, IUpdatable
{
    private float value;

    public float Value
    {
        get => value;
        set => this.value = Math.Max(0, value);
    }

    public Action OnComplete;

    public SuperTimer(Action onComplete = null)
    {
        OnComplete = onComplete;
    }

    public SuperTimer(float value, Action onComplete)
    {
        this.Value = value;
        this.OnComplete = onComplete;
    }

    public void Update()
    {
        if (Value > 0)
        {
            value -= Time.DeltaTime;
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
