/*
 * Tracks elapsed time for a UI image over a fixed duration. The owner calls Update each frame and
 * reads Percent. Remove detaches the image and fires the callback, while ForceRemove detaches it
 * without firing.
 */
using Nez.UI;
using System;

namespace QualeLia
{
    public class FlyingUIEffect
    {
        public readonly Image Image;
        public readonly float During;
        private float counter;
        private System.Action Callback;

        /// <summary>
        /// Not clamped: 0.5 s into a 0.25 s effect gives 2.
        /// </summary>
        public float Percent => counter / During;

        public FlyingUIEffect(Image image, float during, Action callback)
        {
            this.counter = 0;
            Image = image;
            During = during;
            Callback = callback;
        }

        public void Update(float dt)
        {
            counter += dt;
        }


        public void Remove()
        {
            Image.Remove();
            OnRemove();
        }

        public void ForceRemove()
        {
            Image.Remove();
            Callback = null;
        }

        private void OnRemove()
        {
            Callback?.Invoke();
        }
    }
}
