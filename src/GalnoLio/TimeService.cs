/*
 * A global manager that sets Time.TimeScale for timed slow-downs or pauses, sets it back to 1 once
 * the duration has passed, and fires an optional callback. PauseTime and ForcePauseTime start a
 * timed pause that Update counts down with Time.AltDeltaTime instead of the scaled delta. Pause
 * and Resume set the scale directly, first ending any running timed pause. A forced pause blocks
 * ordinary PauseTime requests until it ends.
 */
using Nez;
using System;

namespace GalnoLio
{
    /// <summary>
    /// 时间服务类，可以控制整个游戏的时间，目前实现了暂停和回复两个动作
    /// </summary>
    public class TimeService : GlobalManager
    {
        float targetTime;
        float elapsedTime;
        Action callback;
        bool isPauseRunning = false;
        bool isForcePause = false;

        /// <summary>
        /// 暂停一定时间
        /// </summary>
        public void PauseTime(float during, float timeScale, Action targetCallback = null)
        {
            if (isForcePause)
            {
                // While a forced pause runs, an ordinary request leaves the scale alone and runs
                // its callback at once.
                targetCallback?.Invoke();
                return;
            }

            Time.TimeScale = timeScale;
            elapsedTime = 0;
            targetTime = during;
            // A null callback keeps any callback already stored, which then fires when this pause
            // ends.
            if (targetCallback != null)
            {
                callback = targetCallback;
            }
            OnPauseStart();
        }
        
        /// <summary>
        /// 强制暂停给定时间，优先级比一般的PauseTime高
        /// </summary>
        public void ForcePauseTime(float during, float timeScale, Action targetCallback = null)
        {
            isForcePause = true;
            Time.TimeScale = timeScale;
            elapsedTime = 0;
            targetTime = during;
            if (targetCallback != null)
            {
                callback = targetCallback;
            }
            OnPauseStart();
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            if(isPauseRunning)
            {
                OnPauseStop();
            }
            Time.TimeScale = 0;
        }

        /// <summary>
        /// 恢复正常
        /// </summary>
        public void Resume()
        {
            // Like Pause, ends a timed pause still running and fires its callback.
            if (isPauseRunning)
            {
                OnPauseStop();
            }
            Time.TimeScale = 1;
        }

        private void OnPauseStart()
        {
            isPauseRunning = true;
        }

        private void OnPauseStop()
        {
            // Clears the force flag and invokes the stored callback once, then drops it so it
            // cannot fire twice.
            if (isForcePause) isForcePause = false;
            isPauseRunning = false;
            callback?.Invoke();
            callback = null;
        }

        public override void Update()
        {
            if (!isPauseRunning) return;

            if (elapsedTime >= targetTime)
            {
                // Sets the scale back to 1 and ends the pause only while the scale is not already
                // 1.
                if(Time.TimeScale != 1)
                {
                    Time.TimeScale = 1;
                    OnPauseStop();
                }
                return;
            }
            // Time is added after the check, so the end is seen on the Update after passing
            // targetTime: for 0.5 s with 0.2 s steps, 0.6 is reached and the next Update ends it.
            elapsedTime += Time.AltDeltaTime;
        }
    }
}
