// Stand-in for ProCamera2D: rooms and triggers watch where the camera's target is and raise their events on change.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public enum TriggerShape { CIRCLE, RECTANGLE }

    [Serializable]
    public class Room
    {
        public string ID = "";
        public Rect Dimensions = new Rect(0f, 0f, 10f, 10f);
    }

    [Serializable]
    public class RoomEvent
    {
        readonly List<Action<int, int>> calls = new List<Action<int, int>>();
        public void AddListener(Action<int, int> call) => calls.Add(call);
        public void RemoveListener(Action<int, int> call) => calls.Remove(call);
        public void Invoke(int currentRoomIndex, int previousRoomIndex) { foreach (Action<int, int> c in calls.ToArray()) c(currentRoomIndex, previousRoomIndex); }
    }

    public class ProCamera2DRooms : BasePC2D
    {
        public List<Room> Rooms = new List<Room>();
        public RoomEvent OnStartedTransition = new RoomEvent();
        public RoomEvent OnFinishedTransition = new RoomEvent();

        public int CurrentRoomIndex { get; private set; } = -1;

        internal static Vector3 TargetPosition(ProCamera2D cam)
        {
            foreach (CameraTarget t in cam.CameraTargets)
                if (t != null && t.TargetTransform != null) return t.TargetTransform.position;
            return cam.transform.position;
        }

        /// <summary>
        /// useTransition is ignored in this stub, so both events fire at once with no camera move,
        /// unlike ProCamera2D, which animates the camera into the room before the finish event.
        /// </summary>
        public void EnterRoom(int roomIndex, bool useTransition = true)
        {
            if (roomIndex < 0 || roomIndex >= Rooms.Count) return;
            int previous = CurrentRoomIndex;
            CurrentRoomIndex = roomIndex;
            OnStartedTransition.Invoke(roomIndex, previous);
            OnFinishedTransition.Invoke(roomIndex, previous);
        }

        public void EnterRoom(string roomID, bool useTransition = true) => EnterRoom(Rooms.FindIndex(r => r.ID == roomID), useTransition);

        void Update()
        {
            if (Cam == null) return;
            Vector3 p = TargetPosition(Cam); // world space: the rooms sit on the moving camera
            for (int i = 0; i < Rooms.Count; i++)
            {
                Rect d = Rooms[i].Dimensions;
                if (Mathf.Abs(p.x - d.x) <= d.width / 2f && Mathf.Abs(p.y - d.y) <= d.height / 2f)
                {
                    if (i != CurrentRoomIndex) EnterRoom(i);
                    return;
                }
            }
        }
    }

    public class BaseTrigger : BasePC2D
    {
        public TriggerShape TriggerShape = TriggerShape.RECTANGLE;
        public Transform TriggerTarget;
        bool inside;

        protected virtual void EnteredTrigger() { }

        protected virtual void ExitedTrigger() { }

        void Update()
        {
            if (TriggerTarget == null && Cam == null) return;
            Vector3 p = TriggerTarget != null ? TriggerTarget.position : ProCamera2DRooms.TargetPosition(Cam);
            Vector3 c = transform.position, s = transform.localScale;
            bool now = TriggerShape == TriggerShape.CIRCLE
                ? new Vector2(p.x - c.x, p.y - c.y).magnitude <= s.x / 2f
                : Mathf.Abs(p.x - c.x) <= s.x / 2f && Mathf.Abs(p.y - c.y) <= s.y / 2f;
            if (now == inside) return;
            inside = now;
            if (now) EnteredTrigger(); else ExitedTrigger();
        }
    }
}
