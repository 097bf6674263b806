/*
 * Forwards a Trigger hit to outside code: when the base calls OnTrigger, each subscriber of
 * OnTriggerEvent runs with no arguments.
 */
using System;

using Microsoft.Xna.Framework;

using Nez;

namespace GalnoLio;

public class MechanicalTrigger : Trigger
{
    public event Action OnTriggerEvent;
    
    public MechanicalTrigger(int id, bool isOnce,bool isEffectPlayer = true) : base(id, isOnce,isEffectPlayer)
    {

    }

    protected override void OnInit()
    {

    }

    protected override void OnAdd()
    {

    }

    protected override void OnTrigger(Collider other)
    {
      OnTriggerEvent?.Invoke();
    }
}
