/*
 * Abstract base for a level loaded from a Tiled map. It exposes the map's world and tile sizes,
 * creates entities in the current Core.Scene, and forwards EnterLevel, CompleteLevel and Restart
 * to hooks that subclasses implement. Its lookup helpers search only the object group named
 * "Objects", matching objects by name, by Type, or by an integer parsed from an "ID" custom
 * property.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Systems;
using Nez.Tiled;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalnoLio
{
    public abstract class Level
    {
        protected TmxMap map;
        public TmxMap Map => map;

        /// <summary>
        /// Resolved through Core.Scene on every access, so it points at whichever scene is current.
        /// </summary>
        protected NezContentManager Content => Core.Scene.Content;

        public int Width => map.WorldWidth;
        public int Height => map.WorldHeight;

        public int TileWidth => map.TileWidth;
        public int TileHeight => map.TileHeight;

        public Level(TmxMap map )
        {
            this.map = map;
        }

        /// <summary>
        /// Also goes through Core.Scene, so entities land in the current scene rather than in one
        /// tied to this level.
        /// </summary>
        protected Entity CreateEntity(string name)
        {
            return Core.Scene.CreateEntity(name);
        }

        protected Entity CreateEntity(string name, Vector2 position) 
        {
            return Core.Scene.CreateEntity(name, position);
        }

        public abstract void CreateObjects();

        protected abstract void OnEnterLevel();

        protected abstract void OnEnterLevel(int world,int level);
        protected abstract void OnCompleteLevel(int world, int level);
        protected abstract void OnRestart();

        /// <summary>
        /// 刷新怪物的状态
        /// </summary>
        public abstract void RefreshEnemy();

        public void EnterLevel(int world, int level)
        {
            OnEnterLevel(world,level);
        }

        public void EnterLevel()
        {
            OnEnterLevel();
        }

        public virtual void CompleteLevel(int world,int level)
        {
            OnCompleteLevel(world,level);
        }

        public virtual void Restart()
        {
            OnRestart();
        }


        public TmxObject FindTmxObject(string name,string className = null)
        {
            // A null here means no object carries this name and is passed on as null; without a
            // class, the first object with the name is returned.
            var objects = FindTmxObjects(name);
            if (objects == null)
                return null;

            if (string.IsNullOrEmpty(className))
            {
                return objects[0];
            }
            else
            {
                foreach (var tmxObject in objects)
                {
                    // The class is compared after the name search, giving the first object whose
                    // name and Type both match, or null.
                    if (tmxObject.Type.Equals(className))
                        return tmxObject;
                }
                return null;
            }
          
        }

        public TmxObject FindTmxObjectByID(string name,int targetID)
        {
            var objects = FindTmxObjects(name);
            if (objects == null)
                return null;

            foreach (var tmxObject in objects)
            {
                // Objects lacking an "ID" property are skipped; a present but non-numeric value
                // makes int.Parse throw a FormatException.
                if (tmxObject.Properties == null || !tmxObject.Properties.ContainsKey("ID"))
                    continue;

                int id = int.Parse(tmxObject.Properties["ID"]);
                if (id == targetID)
                    return tmxObject;
            }

            return null;
        }

        public List<TmxObject> FindTmxObjects(string name, string className = null)
        {
            //遍历地图上的所有实体，找到名字匹配的实体
            var objectGroup = map.GetObjectGroup("Objects");
            // The Contains check on the group acts as a gate: when it fails the method returns
            // null, not an empty list, so callers must handle both null and an empty result.
            if (objectGroup.Objects.Contains(name))
            {
               List<TmxObject> tmxObjects = new List<TmxObject>();
                 
                foreach (var tmxObject in objectGroup.Objects)
                {
                    //如果classname为空，则忽略class变量， 只需要检测name
                    if (string.IsNullOrEmpty(className))
                    {
                        if (tmxObject.Name.Equals(name))
                            tmxObjects.Add(tmxObject);
                    }
                    else
                    {
                        // With a class given, an object must match both name and Type exactly;
                        // string.Equals compares case-sensitively.
                        if (tmxObject.Name.Equals(name) && tmxObject.Type.Equals(className))
                            tmxObjects.Add(tmxObject);
                    }
                        
                }
                return tmxObjects;
            }

            return null;
        }
        
        /// <summary>
        /// 通过class名搜索实体
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        public List<TmxObject> FindTmxObjectsByClass(string className)
        {
            // Unlike the name searches there is no gate here, so the result is always a list,
            // empty when no object has that Type.
            var objectGroup = map.GetObjectGroup("Objects");
            List<TmxObject> tmxObjects = new List<TmxObject>();

            foreach (var tmxObject in objectGroup.Objects)
            {
                if (tmxObject.Type.Equals(className))
                    tmxObjects.Add(tmxObject);
            }

            return tmxObjects;
        }

        public List<TmxObject> FindTmxObjects(string name, int targetId)
        {
            //遍历地图上的所有实体，找到具有targetId的实体
            var objectGroup = map.GetObjectGroup("Objects");
            // Same gate as the name search: null when the name is absent, otherwise a list that is
            // empty if no named object carries a matching ID.
            if (objectGroup.Objects.Contains(name))
            {
                List<TmxObject> tmxObjects = new List<TmxObject>();

                foreach (var tmxObject in objectGroup.Objects)
                {
                    if (tmxObject.Name.Equals(name))
                    {
                        if(tmxObject.Properties != null && tmxObject.Properties.ContainsKey("ID"))
                        {
                            int id = int.Parse(tmxObject.Properties["ID"]);
                            if (targetId == id)
                                tmxObjects.Add(tmxObject);
                        }
                    }
                }

                return tmxObjects;
            }

            return null;
        }
    }
}
