/*
 * Moves an entity in a straight line from where it is when added to a target over During seconds.
 * At the end it destroys the entity and raises OnFlyEndEvent. With During 0.5, the entity is
 * halfway after 0.25 seconds.
 */
using System;
using Microsoft.Xna.Framework;
using Nez;

namespace QualeLia {
public class FlyingObject : Component, IUpdatable {
    private Vector2 originPos;
    private Vector2 targetPos;
    private float elapsedTime;

    public event Action OnFlyEndEvent;

    public float During = 1.0f;
    public FlyingObject(Vector2 targetPos) {
        this.targetPos = targetPos;
    }

    public override void OnAddedToEntity() {
        // The start point is taken when the component is added, so the entity must be placed
        // before that.
        originPos = Transform.Position;
        elapsedTime = 0f;
    }

    public void Update() {
        elapsedTime += Time.DeltaTime;
        var t = elapsedTime / this.During;
        t = Mathf.Clamp01(t);

        var pos = Vector2.Lerp(originPos, targetPos, t);
        Transform.Position = pos;
        
        // The 0.999 threshold finishes the flight once t is clamped to 1.
        if(t >= 0.999f) {
            Entity.Destroy();
            // The event is raised in the same update as the destroy call, after it.
            OnFlyEndEvent?.Invoke();
        }
    }
}
}
