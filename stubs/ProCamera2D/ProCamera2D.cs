// Stand-in for ProCamera2D: the camera follows its weighted targets (instantly), keeping its z; extensions keep their settings.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public enum EaseType { EaseInOut, EaseOut, EaseIn, Linear }

    [Serializable]
    public class CameraTarget
    {
        public Transform TargetTransform;
        public float TargetInfluenceH = 1f;
        public float TargetInfluenceV = 1f;
        public Vector2 TargetOffset;
    }

    public class BasePC2D : MonoBehaviour
    {
        public ProCamera2D ProCamera2D;

        protected virtual void Awake() { if (ProCamera2D == null) ProCamera2D = ProCamera2D.Instance; }

        internal ProCamera2D Cam => ProCamera2D != null ? ProCamera2D : (ProCamera2D = ProCamera2D.Instance);

        internal static T Find<T>(ref T cache) where T : UnityEngine.Object
        {
            if (cache == null) cache = UnityEngine.Object.FindObjectOfType<T>();
            return cache;
        }
    }

    public class ProCamera2D : MonoBehaviour
    {
        static ProCamera2D instance;
        public static ProCamera2D Instance => BasePC2D.Find(ref instance);

        public List<CameraTarget> CameraTargets = new List<CameraTarget>();
        public bool FollowHorizontal = true;
        public bool FollowVertical = true;
        Camera gameCamera;
        Vector2 influence;

        public Camera GameCamera => gameCamera != null ? gameCamera : (gameCamera = GetComponent<Camera>());

        void Awake() { instance = this; }

        /// <summary>
        /// duration is ignored here and the target gets its full influence at once, unlike
        /// ProCamera2D, which blends the influence in over that time.
        /// </summary>
        public CameraTarget AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1f, float targetInfluenceV = 1f, float duration = 0f, Vector2 targetOffset = default)
        {
            CameraTarget t = new CameraTarget { TargetTransform = targetTransform, TargetInfluenceH = targetInfluenceH, TargetInfluenceV = targetInfluenceV, TargetOffset = targetOffset };
            CameraTargets.Add(t);
            return t;
        }

        public void RemoveAllCameraTargets(float duration = 0f) => CameraTargets.Clear();

        public void ApplyInfluence(Vector2 influence) => this.influence += influence;

        public void MoveCameraInstantlyToPosition(Vector2 cameraPos) => transform.position = new Vector3(cameraPos.x, cameraPos.y, transform.position.z);

        public void CenterOnTargets() { Vector2? p = TargetsPosition(); if (p.HasValue) MoveCameraInstantlyToPosition(p.Value); }

        /// <summary>
        /// resetSize and resetExtensions are ignored in this stub: only the applied influence is
        /// cleared, and the camera is recentred if asked.
        /// </summary>
        public void Reset(bool centerOnTargets = true, bool resetSize = true, bool resetExtensions = true)
        {
            influence = Vector2.zero;
            if (centerOnTargets) CenterOnTargets();
        }

        internal Vector2? TargetsPosition()
        {
            float x = 0f, y = 0f, h = 0f, v = 0f;
            foreach (CameraTarget t in CameraTargets)
            {
                if (t == null || t.TargetTransform == null) continue;
                Vector3 p = t.TargetTransform.position;
                x += (p.x + t.TargetOffset.x) * t.TargetInfluenceH; h += t.TargetInfluenceH;
                y += (p.y + t.TargetOffset.y) * t.TargetInfluenceV; v += t.TargetInfluenceV;
            }
            if (h == 0f && v == 0f) return null;
            Vector3 c = transform.position;
            return new Vector2(h > 0f && FollowHorizontal ? x / h : c.x, v > 0f && FollowVertical ? y / v : c.y);
        }

        void LateUpdate()
        {
            Vector2 inf = influence;
            influence = Vector2.zero;
            ProCamera2DCinematics cinematics = GetComponent<ProCamera2DCinematics>();
            if (cinematics != null && cinematics.IsPlaying) return;
            Vector2? p = TargetsPosition();
            if (p.HasValue) MoveCameraInstantlyToPosition(p.Value + inf);
        }
    }

    /// <summary>
    /// Only the flag is kept in this stub, and the camera is never clamped to boundaries, unlike
    /// ProCamera2D.
    /// </summary>
    public class ProCamera2DNumericBoundaries : BasePC2D
    {
        public bool UseNumericBoundaries = true;
    }

    public class ProCamera2DForwardFocus : BasePC2D { }
}
