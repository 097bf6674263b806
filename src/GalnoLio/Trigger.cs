/*
 * Base component for collider triggers tagged with an ID. Initialize calls OnInit and
 * OnAddedToEntity calls OnAdd. OnTriggerEnter ignores events while disabled, then asks
 * CheckShouldTrigger, which applies the player-only filter and the once rule, before running
 * OnTrigger and marking the trigger fired. Exits are ignored. Static helpers search the scene's
 * triggers by ID, by the room that contains a position, or by both.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Nez;

namespace GalnoLio;

public abstract class Trigger : Component, ITriggerListener
{
    public readonly int ID;
    public bool IsOnce => isOnce;
    public readonly bool IsEffectPlayer;
    /// <summary>
    /// Set after each successful trigger and only consulted when isOnce is true; ResetTrigger
    /// clears it to re-arm a one-shot trigger.
    /// </summary>
    protected bool isTrigged;
    protected readonly bool isOnce;
    protected abstract void OnInit();
    protected abstract void OnAdd();
    protected abstract void OnTrigger(Collider other);
    public Trigger(int id , bool isOnce, bool isEffectPlayer = false)
    {
        ID = id;
        this.isOnce = isOnce;
        this.IsEffectPlayer = isEffectPlayer;
        isTrigged = false;
    }
    public override void Initialize()
    {
        OnInit();
    }

    public override void OnAddedToEntity()
    {
        OnAdd();
    }
    
    protected void ResetTrigger()
    {
        isTrigged = false;
    }

    /// <summary>
    /// Returns the first match in FindComponentsOfType order, or null.
    /// </summary>
    public static T FindById<T>(int id) where T : Trigger
    {
        var result = Core.Scene.FindComponentsOfType<T>();
        foreach (var t in result)
        {
            if (t.ID == id) return t;
        }
        return null;
    }

    /// <summary>
    /// Uses Intersects, so a trigger whose collider only partly overlaps the room counts;
    /// FindInCurrentRoom uses Contains and needs the whole collider inside. Both helpers read a
    /// Collider from each trigger's entity.
    /// </summary>
    public static List<T> FindAllInCurrentRoom<T>(Vector2 position) where T : Trigger
    {
        var room = RoomManager.Instance.FindRoom(position.ToPoint());
        var bounds = room.Bound;
        var result = Core.Scene.FindComponentsOfType<T>();
        var ret = new List<T>();
        foreach (var t in result)
        {
            var col = t.Entity.GetComponent<Collider>();
            if (bounds.Intersects((Rectangle)col.Bounds))
            {
                ret.Add(t);
            }
        }
        return ret;

    }
    public static T FindInCurrentRoom<T>(int id,Vector2 position) where T : Trigger
    {
    
        var room = RoomManager.Instance.FindRoom(position.ToPoint());
        var bounds = room.Bound;
        var result = Core.Scene.FindComponentsOfType<T>();
        foreach (var t in result)
        {
            var col = t.Entity.GetComponent<Collider>();
            if (bounds.Contains((Rectangle)col.Bounds))
            {
                if (t.ID == id) return t;
            }
        }
        return null;

    }

    /// <summary>
    /// Overridable so subclasses can add conditions; the base version rejects non-player colliders
    /// when IsEffectPlayer is set, and repeat hits when isOnce is set.
    /// </summary>
    protected virtual bool CheckShouldTrigger(Collider other, Collider local)
    {
        if (this.IsEffectPlayer)
        {
            if (other.Entity.GetComponent<Player>() == null) return false;
        }

        if(isOnce && isTrigged) return false;


        return true;
    }
    public void OnTriggerEnter(Collider other, Collider local)
    {
        if(!Enabled) return;
        if (!CheckShouldTrigger(other, local)) return;
        OnTrigger(other);
        // Marked only after OnTrigger returns, so a one-shot trigger counts as fired once its
        // handler completes.
        isTrigged = true;
    }
    public void OnTriggerExit(Collider other, Collider local)
    {
    }
    

    
}
