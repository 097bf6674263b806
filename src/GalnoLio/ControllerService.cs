/*
 * A global manager that keeps a stack of GBAControl objects, where only the top one is treated as
 * active. Pushing deactivates the current top before activating the new control. Popping
 * deactivates the removed control and reactivates whichever one is now on top.
 */
using Nez;
using System;
using System.Collections.Generic;

namespace GalnoLio
{
    /// <summary>
    /// 控制器服务
    /// </summary>
    public class ControllerService : GlobalManager
    {
        private Stack<GBAControl> controlStack;
        public int ControlCount { get => controlStack.Count; }

        public ControllerService() : base()
        {
            controlStack = new();
        }

        public void PushController(GBAControl control)
        {
            if (controlStack.Count > 0)
            {
                var cur = controlStack.Peek();
                cur.DeActive();
            }

            controlStack.Push(control);
            control.OnActive(); // Call active
        }

        /// <summary>
        /// Popping an empty stack does nothing.
        /// </summary>
        public void PopController()
        {
            if (controlStack.Count > 0)
            {
                var cur = controlStack.Pop();
                cur.DeActive(); // Call deactive

                if (controlStack.Count > 0) // Check if any controller did not popup
                {
                    var back = controlStack.Peek();
                    back.OnActive();
                }
            }
        }

        public GBAControl Peek()
        {
            // Returns null on an empty stack instead of letting Stack.Peek throw.
            if (controlStack.Count <= 0) return null;
            return controlStack.Peek();
        }
    }
}
