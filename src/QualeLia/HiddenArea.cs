/*
 * A trigger area that conceals what lies inside its rectangle until it is struck. When added, it
 * moves every scene entity positioned inside the bounds onto render layer -5 and remembers the
 * original layer. When hit, it blows up the collision tiles covering the area, puts the remembered
 * layers back, and removes itself.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Tiled;
using System.Collections.Generic;
using GalnoLio;

namespace QualeLia
{
    public class HiddenArea : CatHeroHitTrigger
    {
        /// <summary>
        /// Pairs a renderer with the layer it had before the area changed it, so that layer can be
        /// restored later.
        /// </summary>
        public class RendererItem
        {
            public readonly RenderableComponent RenderableComponent;
            public readonly int OriginLayer;

            public RendererItem(RenderableComponent component, int originLayer)
            {
                RenderableComponent = component;
                OriginLayer = originLayer;
            }
        }

        public readonly int ID;

        private Rectangle bounds;
        private List<RendererItem> renderableItems;

        public HiddenArea(int id, int x, int y, int width, int height)
        {
            ID = id;
            bounds = new Rectangle(x, y, width, height);
        }

        protected override void OnInit()
        {
            ShowAttackEffect = false;
            renderableItems = new List<RendererItem>();
        }

        protected override void OnAdd()
        {
            var entities = Core.Scene.Entities;
            for (int i = 0; i < entities.Count; i++)
            {
                var item = entities[i];
                // Only entities already in the scene when the area is added are tracked, and only
                // their first RenderableComponent.
                if (bounds.Contains(item.Position))
                {
                    var renderComponent = item.GetComponent<RenderableComponent>();
                    if (renderComponent != null)
                    {
                        renderableItems.Add(new RendererItem(renderComponent, renderComponent.RenderLayer));
                        renderComponent.RenderLayer = -5;
                    }
                }
            }
        }

        private void SetHiddenItemToNormal()
        {
            if (renderableItems.Count > 0)
            {
                foreach (var item in renderableItems)
                {
                    item.RenderableComponent.RenderLayer = item.OriginLayer;
                }
            }
        }

        protected override void OnHitStart(Entity entity)
        {
            var level = (Core.Scene as GameScene).Level as CatHeroLevel;
            var tilemap = level.Map.GetLayer<TmxLayer>("Collision");
            // Trimming one pixel off the height keeps the query from reaching the tile row that
            // begins exactly at the area's bottom edge.
            var sidebounds = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height - 1);
            var tiles = tilemap.GetTilesIntersectingBounds(sidebounds);
            if (tiles.Count > 0)
            {
                foreach (var item in tiles)
                {
                    level.DestroyTileBlockWithExplosion(item);
                }
                // Layers are restored only when at least one tile was destroyed; the area entity
                // is removed either way.
                SetHiddenItemToNormal();
            }

            Entity.Destroy();
        }
    }
}
