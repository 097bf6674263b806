/*
 * Keeps one instance of each Behavior subclass, keyed by its runtime type, and runs exactly one of
 * them as the current behavior. The constructor registers the initial behavior and enters it.
 * Other behaviors must be registered with AddBehavior before ChangeBehavior can switch to them.
 * Update advances ElapsedTimeInBehavior and drives the current behavior until it reports Finished,
 * then raises OnBehaviorFinishEvent. After that it does nothing until the behavior is reset or
 * replaced, and Stop halts all updates.
 */
using Microsoft.Xna.Framework;
using Nez;
using System;
using System.Collections.Generic;

namespace GalnoLio
{
    public class BehaviorMachine
    {
        /// <summary>
        /// Keyed by concrete type, so each subclass can be registered at most once; Dictionary.Add
        /// throws on a second instance of the same class.
        /// </summary>
        protected Dictionary<Type, Behavior> behaviorDict = new Dictionary<Type, Behavior>();
        public Behavior CurrentBehavior => currentBehavior;
        /// <summary>
        /// 从当前状态持续的时间
        /// </summary>
        public float ElapsedTimeInBehavior = 0f;

        private Behavior currentBehavior;
        private Entity owner;
        private bool isRunning = false;
        public event Action<Behavior> OnBehaviorFinishEvent;

        public bool IsRunning => isRunning;

        public BehaviorMachine(Entity entity, Behavior initialBehavior)
        {
            this.isRunning = true;
            this.owner = entity;
            this.currentBehavior = initialBehavior;
            behaviorDict.Add(initialBehavior.GetType(), initialBehavior); 
            this.currentBehavior.OnEnter();
        }

        public void AddBehavior(Behavior behavior)
        {
            behaviorDict.Add(behavior.GetType(), behavior);
        }
        public R GetBehavior<R>() where R : Behavior
        {
            Type type = typeof(R);

            Insist.IsTrue(behaviorDict.ContainsKey(type), $"behavior didn't exist");
            return behaviorDict[type] as R;
        }

        /// <summary>
        /// Restarts the current behavior in place: the timer is cleared, Reset returns its state to
        /// None, and OnEnter runs again. OnExit is not called.
        /// </summary>
        public void ResetCurrentBehavior()
        {
            ElapsedTimeInBehavior = 0f;
            this.CurrentBehavior.Reset();
            this.CurrentBehavior.OnEnter();
        }

        /// <summary>
        /// 根据状态的types，切换状态
        /// </summary>
        /// <typeparam name="R">状态的types</typeparam>
        public Behavior ChangeBehavior<R>() where R : Behavior
        {
            Type type = typeof(R);

            // 已经是当前状态，不执行切换
            if (currentBehavior.GetType() == type)
                return currentBehavior;

            if (currentBehavior != null) currentBehavior.OnExit();
            Insist.IsTrue(behaviorDict.ContainsKey(type), $"didn't exist behavior");
            ElapsedTimeInBehavior = 0f;
            currentBehavior = behaviorDict[type];
            currentBehavior.OnEnter();
            return currentBehavior;
        }
        /// <summary>
        /// Matches on each behavior's Name property, not on the C# type name.
        /// </summary>
        public Behavior ChangeBehavior(string typeName)
        {
            // 已经是当前状态，不执行切换
            if (currentBehavior.Name == typeName)
                return currentBehavior;
            if (currentBehavior != null) currentBehavior.OnExit();
            ElapsedTimeInBehavior = 0f;
            currentBehavior = GetBehaviorFromName(typeName);
            currentBehavior.OnEnter();
            return currentBehavior;
        }
  
        /// <summary>
        /// Linear scan in dictionary enumeration order; the first behavior whose Name equals the
        /// argument wins, and null is returned when none match.
        /// </summary>
        Behavior GetBehaviorFromName(string name)
        {
            foreach (var kvp in behaviorDict)
            {
                if (kvp.Value.Name.Equals(name))
                {
                    return kvp.Value;
                }
            }

            return null;
        }

        public void Stop()
        {
            isRunning = false;
        }


        public void Update(float deltaTime)
        {
            if (!isRunning) return;
            // A Finished behavior is neither updated nor timed, so the finish event fires once, on
            // the frame the state flips.
            if (currentBehavior.CurrentState == Behavior.State.Finished) return;

            ElapsedTimeInBehavior += deltaTime;
            currentBehavior.Update();
            // Checked right after Update so listeners hear about the finish in the same frame the
            // behavior set it.
            if (CurrentBehavior.CurrentState == Behavior.State.Finished)
            {
                OnBehaviorFinishEvent?.Invoke(CurrentBehavior);

            }

        }
    }
}
