/*
 * Keeps one lazily created, shared list of rooms kept sorted by ID, and tracks which room the
 * camera is in. On first read, the current room is found by locating the room whose bound holds
 * the level's "Spawner" object, or a position from BossModeLogic in boss mode. Next later moves
 * it, either by choosing across a trigger rectangle or by ID. Clear empties both the list and the
 * current room, so the next read repeats the spawner lookup.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Tiled;
using System;
using System.Collections.Generic;
using GalnoLio.Utils;
using QualeLia;

namespace GalnoLio
{
    public class RoomManager
    {
        public Rectangle CurrentBound => CurrentRoom.Bound;

        public int Count => rooms.Count;
        /// <summary>
        /// If the scene is neither kind, or no room holds the spawner rectangle, currentRoom stays
        /// null and null is returned, so the lookup runs again on every read.
        /// </summary>
        public Room CurrentRoom
        {
            get
            {
                if (Count > 0)
                {
                    if (currentRoom == null)
                    {
                        if (Core.Scene is TitleScene title)
                        {
                            var level = title.Level;
                            var obj = level.FindTmxObject("Spawner");
                            var spawnerBounds = new RectangleF( obj.X, obj.Y,obj.Width,obj.Height);
                            foreach (var room in rooms)
                            {
                                // Contains needs the whole spawner rectangle inside the room
                                // bound; an overlap alone does not select it.
                                if (room.Bound.Contains((Rectangle)spawnerBounds))
                                {
                                    currentRoom = room;
                                    break;
                                }
                            }
                        }
                        if (Core.Scene is LevelScene scene)
                        {
                            var level = scene.Level;
                            var obj = level.FindTmxObject("Spawner");
                            var center = obj.GetCenter();
                            if (scene.LevelModeLogic is BossModeLogic logic)
                            {
                                if (BossModeLogic.SpawnerCount > 0)
                                    center = BossModeLogic.GetSpawnerPos();
                            }
                            // The rectangle starts at the spawner center or the boss spawner
                            // position and extends by the object's width and height.
                            var spawnerBounds = new Nez.RectangleF(center.X, center.Y, obj.Width,obj.Height);
                            foreach (var room in rooms)
                            {
                                if (room.Bound.Contains((Rectangle)spawnerBounds))
                                {
                                    currentRoom = room;
                                    break;
                                }
                            }
                        }
                    }
                    return currentRoom;
                }
                else
                {
                    var follow = Core.Scene.Camera.GetComponent<CameraFollow>();
                    // A fresh room with ID 0 is built on each read and never stored, so
                    // currentRoom stays null while the list is empty.
                    return new Room(0, follow.Bounds);
                }
            }
        }

        private List<Room> rooms;
        private Room currentRoom;

        private static RoomManager instance;

        private RoomManager()
        {
            rooms = new List<Room>();
        }

        public static RoomManager Instance => instance ?? (instance = new RoomManager());

        public void Clear()
        {
            currentRoom = null;
            rooms.Clear();
        }

        public void Add(Room room)
        {
            rooms.Add(room);
            // Sorting after each add keeps rooms in ascending ID order, which
            // FindBoxContainsWithBound and FindRoom rely on for their result order.
            rooms.Sort(Comparison);
        }

        public void Next(Rectangle triggerBound)
        {
            var cameraBoxes = FindBoxContainsWithBound(triggerBound);
            Debug.ErrorIf(cameraBoxes.Count < 2, "box can't less than 2");
            var index = 0;
            // The trigger overlaps the two rooms it joins. For rooms 3 and 4 with current room 3,
            // index becomes 1 and room 4 is chosen. With current room 4, room 3 is chosen.
            if (cameraBoxes[index].ID == CurrentRoom.ID) index = 1;
            var target = cameraBoxes[index];
            currentRoom = target;
        }

        /// <summary>
        /// Makes the same choice as Next(Rectangle) but leaves the current room unchanged.
        /// </summary>
        public Room GetNextRoom(Rectangle triggerBound)
        {
            var cameraBoxes = FindBoxContainsWithBound(triggerBound);
            Debug.ErrorIf(cameraBoxes.Count < 2, "box can't less than 2");
            var index = 0;
            if (cameraBoxes[index].ID == CurrentRoom.ID) index = 1;
            return cameraBoxes[index];
        }

        public void Next(int roomId)
        {
            // Find returns null when no ID matches, which clears the current room so the next read
            // redoes the spawner lookup.
            var target = rooms.Find(x => x.ID == roomId);
            currentRoom = target;
        }

        private List<Room> FindBoxContainsWithBound(Rectangle bound)
        {
            var results = new List<Room>();
            foreach (Room cameraBox in rooms)
            {
                // Intersects accepts partial overlap, so a trigger on a shared edge area returns
                // both rooms.
                if (cameraBox.Bound.Intersects(bound)) results.Add(cameraBox);
            }

            Debug.ErrorIf(results.Count == 0, "CameraBoxes Count Can't be Zero");
            return results;
        }

        public Room FindRoom(Point point)
        {
            foreach (Room cameraBox in rooms)
            {
                // The lowest-ID room containing the point wins, and null is returned when there is
                // none.
                if (cameraBox.Bound.Contains(point)) return cameraBox;
            }

            return null;
        }

        private int Comparison(Room x, Room y)
        {
            if (x.ID > y.ID) return 1;
            if (x.ID < y.ID) return -1;
            return 0;
        }
    }
}
