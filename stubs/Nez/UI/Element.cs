// Stand-in for Nez (no registry serves it): the base of UI elements, a positioned and sized box inside its parent group.
using Microsoft.Xna.Framework;

namespace Nez.UI
{
    public class Element
    {
        internal Group Parent;
        float _x, _y, _width, _height;
        bool _hasWidth, _hasHeight;
        bool _visible = true;
        bool _debug;

        protected float X => _x;
        protected float Y => _y;
        protected float Width => _width;
        protected float Height => _height;

        /// <summary>The size the element asks for when nothing sets it; by default its current size.</summary>
        public virtual float PreferredWidth => _width;

        public virtual float PreferredHeight => _height;

        /// <summary>Moves the element's top-left corner, relative to its parent.</summary>
        public void SetPosition(float x, float y)
        {
            _x = x;
            _y = y;
        }

        /// <summary>Fixes the width; without it a freely placed element takes its preferred width.</summary>
        public void SetWidth(float width)
        {
            _width = width;
            _hasWidth = true;
        }

        public void SetHeight(float height)
        {
            _height = height;
            _hasHeight = true;
        }

        public float GetWidth()
        {
            Validate();
            return _width;
        }

        public float GetHeight()
        {
            Validate();
            return _height;
        }

        public void SetVisible(bool visible) => _visible = visible;

        /// <summary>Outlines the element while Core.DebugRenderEnabled is on.</summary>
        public void SetDebug(bool enabled) => _debug = enabled;

        /// <summary>Takes the element out of its parent; false when it had none.</summary>
        public bool Remove() => Parent != null && Parent.RemoveElement(this);

        /// <summary>Placed by a parent's layout (table cell, container content); the size is the parent's to set.</summary>
        internal void SetBounds(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        /// <summary>Top-left corner in stage coordinates.</summary>
        protected Vector2 StagePosition =>
            Parent == null ? new Vector2(_x, _y) : Parent.StagePosition + new Vector2(_x, _y);

        /// <summary>
        /// Brings the element up to date: one its parent does not lay out takes its preferred size
        /// where no size was set, then it lays out its own children.
        /// </summary>
        internal void Validate()
        {
            if (Parent == null || !Parent.LaysOut(this))
            {
                if (!_hasWidth)
                    _width = PreferredWidth;
                if (!_hasHeight)
                    _height = PreferredHeight;
            }
            Layout();
        }

        /// <summary>Places and sizes the children; elements without children have nothing to do.</summary>
        protected virtual void Layout()
        {
        }

        internal void DrawIfVisible(Batcher batcher, float parentAlpha)
        {
            if (!_visible)
                return;
            Draw(batcher, parentAlpha);
            if (_debug && Core.DebugRenderEnabled)
            {
                var position = StagePosition;
                batcher.DrawHollowRect(new RectangleF(position.X, position.Y, _width, _height), Color.Red);
            }
        }

        public virtual void Draw(Batcher batcher, float parentAlpha)
        {
        }
    }
}
