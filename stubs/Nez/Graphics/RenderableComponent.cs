// Stand-in for Nez (no registry serves it): the base of components that draw, and the scene's list of them.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nez
{
    public abstract class RenderableComponent : Component
    {
        public Color Color = Color.White;
        public Material Material;
        /// <summary>
        /// This is a plain field here, so changing it does not mark the scene's list dirty, and the
        /// draw order keeps the old depth until something else marks it; in Nez, setting the layer
        /// depth causes a re-sort.
        /// </summary>
        public float LayerDepth;
        protected RectangleF _bounds;
        protected bool _areBoundsDirty = true;
        int _renderLayer;
        Vector2 _localOffset;

        public int RenderLayer
        {
            get => _renderLayer;
            set
            {
                _renderLayer = value;
                Entity?.Scene?.RenderableComponents.MarkDirty();
            }
        }

        public Vector2 LocalOffset
        {
            get => _localOffset;
            set
            {
                _localOffset = value;
                _areBoundsDirty = true;
            }
        }

        public virtual float Width => Bounds.Width;

        public virtual float Height => Bounds.Height;

        /// <summary>The world area the component draws over; subclasses work it out.</summary>
        public virtual RectangleF Bounds
        {
            get
            {
                if (_areBoundsDirty)
                {
                    _bounds = new RectangleF(Entity.Transform.Position + _localOffset, Vector2.Zero);
                    _areBoundsDirty = false;
                }
                return _bounds;
            }
        }

        internal void MarkBoundsDirty() => _areBoundsDirty = true;

        public virtual bool IsVisibleFromCamera(Camera camera)
        {
            var bounds = Bounds;
            // components with no known size are always drawn
            return bounds.Width <= 0 || bounds.Height <= 0 || camera.Bounds.Intersects(bounds);
        }

        public abstract void Render(Batcher batcher, Camera camera);
    }

    public class RenderableComponentList
    {
        readonly List<RenderableComponent> _components = new List<RenderableComponent>();
        readonly List<RenderableComponent> _sorted = new List<RenderableComponent>();
        bool _dirty;

        public int Count => _components.Count;

        public void Add(RenderableComponent component)
        {
            _components.Add(component);
            _dirty = true;
        }

        public void Remove(RenderableComponent component)
        {
            _components.Remove(component);
            _dirty = true;
        }

        internal void MarkDirty() => _dirty = true;

        internal void SortIfNeeded()
        {
            if (!_dirty)
                return;
            _dirty = false;
            _sorted.Clear();
            _sorted.AddRange(_components);
            // back to front: higher render layers, then higher layer depths, are drawn first;
            // equal ones keep the order they were added in
            var order = new Dictionary<RenderableComponent, int>();
            for (var i = 0; i < _components.Count; i++)
                order[_components[i]] = i;
            _sorted.Sort((a, b) =>
            {
                if (a.RenderLayer != b.RenderLayer)
                    return b.RenderLayer.CompareTo(a.RenderLayer);
                if (a.LayerDepth != b.LayerDepth)
                    return b.LayerDepth.CompareTo(a.LayerDepth);
                return order[a].CompareTo(order[b]);
            });
        }

        internal List<RenderableComponent> Sorted
        {
            get
            {
                SortIfNeeded();
                return _sorted;
            }
        }
    }

    /// <summary>How a renderable is drawn: its blend state, sampler and effect.</summary>
    public class Material
    {
        public static readonly Material DefaultMaterial = new Material();
        public BlendState BlendState = BlendState.AlphaBlend;
        public SamplerState SamplerState;
        public Effect Effect;

        public Material()
        {
        }

        public Material(BlendState blendState, Effect effect = null)
        {
            BlendState = blendState;
            Effect = effect;
        }
    }
}
