/*
 * Moves play from one room to the next when the player touches this trigger's collider.
 * CheckShouldTrigger filters the hit. OnTrigger exits the old RoomController, advances RoomManager
 * by the trigger's bounds and starts LerpCamera. LerpCamera works out the travel direction, places
 * the player, and scrolls the camera with the player hidden and frozen. It then enters the new
 * room and reports its ID. The static Next switches rooms instantly, with no scroll, player move
 * or room enter/exit calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Nez;
using Nez.Sprites;

namespace GalnoLio;

public class RoomTrigger : Trigger
{
    public enum TriggerDir
    {
        Up = 0, Down = 1, Left = 2, Right = 3
    }
        
    public float PausingTime = 0;
    public float LerpTime = 0.3f;

    /// <summary>
    /// When true, the trigger fires only if the direction computed by CalTriggerDir equals
    /// OneWayTriggerDir.
    /// </summary>
    public bool IsOneWayTrigger = false;
    public TriggerDir OneWayTriggerDir = TriggerDir.Right;
        
    public event Action OnTriggerStartEvent;
    public event Action<int> OnCameraScrollEndEvent;

    public RoomTrigger():base(id: 0,isOnce:true,isEffectPlayer:true)
    {
    }

    public RoomTrigger(bool isOnce,int id):base(id,isOnce: isOnce,isEffectPlayer:true)
    {
    }
    
    /// <summary>
    /// Switches to room roomId at once. Following stops, and RoomManager and the follow bounds move
    /// to the new room. The camera center is then set half a camera in from the entry edge (Right:
    /// left edge, Left: right edge, Up: top, Down: bottom), keeping its other coordinate.
    /// </summary>
    public static void Next(int roomId,TriggerDir triggerDir)
    {
        CameraFollow cameraFollow = Core.Scene.Camera.GetComponent<CameraFollow>();
        cameraFollow.StopFollow();
        RoomManager.Instance.Next(roomId);
        cameraFollow.SetBounds(RoomManager.Instance.CurrentBound);
            
        Camera cam = Core.Scene.Camera;
        Vector2 originPos = cam.Position;
        Rectangle roomBound = RoomManager.Instance.CurrentBound;
            
        var camBound = cam.Bounds;
            
        float x = camBound.Center.X;
        if (triggerDir == TriggerDir.Right)
        {
            x = roomBound.Left + camBound.Width / 2.0f;
        }
        else if (triggerDir == TriggerDir.Left)
        {
            x = roomBound.Right - camBound.Width / 2.0f;
        }

        float y = camBound.Center.Y;
        if (triggerDir == TriggerDir.Up)
        {
            y = roomBound.Top + camBound.Height / 2.0f;
        }else if(triggerDir == TriggerDir.Down)
        {
            y = roomBound.Bottom - camBound.Height / 2.0f;
        }

        cam.Position = new Vector2(x, y);
            
            
        cameraFollow.StartFollow();
    }

    protected override void OnInit()
    {
    }

    protected override void OnAdd()
    {
    }

    /// <summary>
    /// Rejects non-player colliders when IsEffectPlayer is set, and rejects spent one-shot
    /// triggers. A two-way trigger then fires. A one-way trigger asks RoomManager for the room
    /// beyond its bounds and fires only if the direction into it matches OneWayTriggerDir.
    /// </summary>
    protected override bool CheckShouldTrigger(Collider other, Collider local)
    {
        if (IsEffectPlayer)
        {
            Player p = other.Entity.GetComponent<Player>();
            if (p == null) return false;
        }
            
        if (isOnce && isTrigged) return false;
        if (!IsOneWayTrigger) return true;
            
        BoxCollider boxCollider = Entity.GetComponent<BoxCollider>();
        RectangleF bound = boxCollider.Bounds;
        Room nextRoom = RoomManager.Instance.GetNextRoom((Rectangle)bound);
        TriggerDir dir = CalTriggerDir((Rectangle)bound, nextRoom.Bound);
        if (dir != OneWayTriggerDir) return false;
        return true;
    }

    protected override void OnTrigger(Collider other)
    {
        CameraFollow cameraFollow = Core.Scene.Camera.GetComponent<CameraFollow>();
        // Following stops so the camera holds still until LerpCamera restarts it after the scroll.
        cameraFollow.StopFollow();
        BoxCollider boxCollider = Entity.GetComponent<BoxCollider>();
        RoomController rm = RoomController.FindInBound(RoomManager.Instance.CurrentBound);
        if (rm != null)
        {
            rm.OnExit();
        }
        RoomManager.Instance.Next((Rectangle)boxCollider.Bounds);
        cameraFollow.SetBounds(RoomManager.Instance.CurrentBound);
        Core.StartCoroutine(LerpCamera());
    }

    /// <summary>
    /// Derives the travel direction from how the trigger sits on the new room. A trigger fully
    /// inside the room gives Left. Otherwise the overlap's edges decide: touching the room's left
    /// edge gives Right, touching its right edge gives Left, and only if neither, top gives Up and
    /// bottom gives Down. Right is the fallback. Example: room (0,0,320,180) and trigger
    /// (310,50,20,40) overlap at (310,50,10,40), whose right is 320, so the result is Left.
    /// </summary>
    private static TriggerDir CalTriggerDir(Rectangle triggerBound,Rectangle roomBound)
    {
        bool triggerInsideRoom = roomBound.Contains(triggerBound);
        if (triggerInsideRoom)
        {
            return TriggerDir.Left;
        }
        
        TriggerDir dir = TriggerDir.Right;
        Rectangle intersection = Rectangle.Intersect(triggerBound, roomBound);
        if (intersection.Right == roomBound.Right) dir = TriggerDir.Left;
        if (intersection.Left == roomBound.Left) dir = TriggerDir.Right;
        if (intersection.Right != roomBound.Right && intersection.Left != roomBound.Left)
        {
            if (intersection.Top == roomBound.Top) dir = TriggerDir.Up;
            if (intersection.Bottom == roomBound.Bottom) dir = TriggerDir.Down;
        }

        return dir;

    }

    /// <summary>
    /// Picks the camera center for entering in direction dir, then clamps it into the room. With
    /// the trigger inside the room, a camera edge is placed at the trigger: Right puts its left
    /// edge at the trigger's center X, and Up its top at the trigger's top. Otherwise the edge goes
    /// to the room's entry side, as in Next. Half sizes use integer division.
    /// </summary>
    private Vector2 CalCameraPosition(TriggerDir dir, Rectangle roomBound,Rectangle triggerBound,
        Rectangle camBound)
    {
        bool triggerInsideRoom = roomBound.Contains(triggerBound);
        float x = camBound.Center.X;
        int y = camBound.Center.Y;
        if (triggerInsideRoom)
        {
            switch (dir)
            {
                case TriggerDir.Right:
                    x = triggerBound.Center.X + camBound.Width / 2;
                    break;
                case TriggerDir.Left:
                    x = triggerBound.Center.X - camBound.Width / 2;
                    break;
                case TriggerDir.Up:
                    y = triggerBound.Top + camBound.Height / 2;
                    break;
                case TriggerDir.Down:
                    y = triggerBound.Bottom - camBound.Height / 2;
                    break;
            }
        }
        else
        {
            switch (dir)
            {
                case TriggerDir.Right:
                    x = roomBound.Left + camBound.Width / 2;
                    break;
                case TriggerDir.Left:
                    x = roomBound.Right - camBound.Width / 2;
                    break;
                case TriggerDir.Up:
                    y = roomBound.Top + camBound.Height / 2;
                    break;
                case TriggerDir.Down:
                    y = roomBound.Bottom - camBound.Height / 2;
                    break;
            }
        }

        Vector2 target = new Vector2(x, y);
        target = ClampBound(target,camBound,roomBound);
            
        return target;
    }

    /// <summary>
    /// Limits the camera center to the room shrunk by half the camera size. Example: room
    /// (0,0,640,360) and a 320×180 camera allow centers from (160,90) to (480,270), so (100,300)
    /// becomes (160,270).
    /// </summary>
    private static Vector2 ClampBound(Vector2 position,Rectangle camBound,Rectangle roomBound)
    {
        var roomRect = roomBound;
        Vector2 halfCam = new Vector2(camBound.Width, camBound.Height) * 0.5f;
        var topLeft = new Vector2(roomRect.Left + halfCam.X, roomRect.Top + halfCam.Y);
        var bottomRight = new Vector2(roomRect.Right - halfCam.X, roomRect.Bottom - halfCam.Y);
        return Vector2.Clamp(position, topLeft, bottomRight);
    }
        
    /// <summary>
    /// Moves only the player's coordinate along the travel axis. With the trigger inside the room,
    /// the center goes half a collider outside a trigger edge (Right: past its right, Left: before
    /// its left, Up: below its bottom, Down: above its top). Otherwise it goes half a collider in
    /// from the room's entry edge.
    /// </summary>
    private void UpdatePlayerPosition(TriggerDir dir, Rectangle roomBound,Rectangle triggerBound)
    {
        bool triggerInsideRoom = roomBound.Contains(triggerBound);
        Player player = GameScene.Player;
        BoxCollider boxCollider = player.Entity.GetComponent<BoxCollider>();
        if (triggerInsideRoom)
        {
            switch (dir)
            {
                case TriggerDir.Right:
                    player.Transform.Position = new Vector2(triggerBound.Right + boxCollider.Bounds.Width / 2.0f,
                        player.Transform.Position.Y);
                    break;
                case TriggerDir.Left:
                    player.Transform.Position = new Vector2(triggerBound.Left - boxCollider.Bounds.Width / 2.0f,
                        player.Transform.Position.Y);
                    break;
                case TriggerDir.Up:
                    player.Transform.Position = new Vector2(player.Transform.Position.X,
                        triggerBound.Bottom + boxCollider.Height / 2.0f);
                    break;
                case TriggerDir.Down:
                    player.Transform.Position = new Vector2(player.Transform.Position.X,
                        triggerBound.Top - boxCollider.Height / 2.0f);
                    break;
            }
        }else
        {
            if (dir == TriggerDir.Right)
            {
                player.Transform.Position = new Vector2(roomBound.Left + boxCollider.Bounds.Width / 2.0f, player.Transform.Position.Y);
            }
            else if (dir == TriggerDir.Left)
            {
                player.Transform.Position = new Vector2(roomBound.Right - boxCollider.Bounds.Width / 2.0f, player.Transform.Position.Y);
            }
            else if (dir == TriggerDir.Down)
            {
                player.Transform.Position = new Vector2(player.Transform.Position.X, roomBound.Bottom - boxCollider.Height / 2.0f);
            }
            else if (dir == TriggerDir.Up)
            {
                player.Transform.Position = new Vector2(player.Transform.Position.X, roomBound.Top + boxCollider.Height / 2.0f);
            }
        }
    }
        
    /// <summary>
    /// All geometry is computed once from CurrentBound and the trigger bounds, and the player is
    /// placed before any waiting, so only the camera animates.
    /// </summary>
    IEnumerator LerpCamera()
    {
        OnTriggerStartEvent?.Invoke();
        var cameraFollow = Core.Scene.Camera.GetComponent<CameraFollow>();
        float time = 0;
        Camera cam = Core.Scene.Camera;
        Vector2 originPos = cam.Position;
        Rectangle roomBound = RoomManager.Instance.CurrentBound;
        RectangleF tempBound = Entity.GetComponent<BoxCollider>().Bounds;
        Rectangle triggerBound = new Rectangle((int)tempBound.X, (int)tempBound.Y,
            (int) tempBound.Width, (int)tempBound.Height);
        RectangleF camBound = cam.Bounds;
        TriggerDir triggerDir = CalTriggerDir(triggerBound, roomBound);
        Vector2 camPos = CalCameraPosition(triggerDir, roomBound, triggerBound,(Rectangle)camBound);
        UpdatePlayerPosition(triggerDir,roomBound,triggerBound);
        Player player = GameScene.Player;
        player.ToggleInput(false);
        player.ToggleVisible(false);
        float totalTime = LerpTime;
            
        if (PausingTime > 0)
        {
            yield return Coroutine.WaitForSeconds(PausingTime);
        }
            
        // The check runs before time grows, so the last step can push percent slightly past 1. The
        // assignment after the loop snaps to the exact target.
        while (time <= totalTime)
        {
            time += Time.DeltaTime;
            float percent = time / totalTime;
            var pos = Vector2.Lerp(originPos, camPos, percent);
            cam.Position = pos;
            yield return null;
        }
        cam.Position = camPos;
            
        player.ToggleVisible(true);
        player.ToggleInput(true);
        yield return null;
        RoomController currentRoomController = RoomController.FindInBound(RoomManager.Instance.CurrentBound);
        currentRoomController?.OnEnter();
        OnCameraScrollEndEvent?.Invoke(RoomManager.Instance.CurrentRoom.ID);
        cameraFollow.StartFollow();
        // Triggers that are not one-shot are re-armed so they can fire on a later crossing.
        if(!IsOnce) ResetTrigger();
    }

    /// <summary>
    /// Searches every RoomTrigger in the current scene and returns the first with this ID, or null
    /// if none matches.
    /// </summary>
    public static RoomTrigger Find(int id)
    {
        List<RoomTrigger> triggers = Core.Scene.FindComponentsOfType<RoomTrigger>();
        return triggers.Find((x) => x.ID == id);
    }
        
}
