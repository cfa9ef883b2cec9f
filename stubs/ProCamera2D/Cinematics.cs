// Stand-in for ProCamera2D: cinematics move the camera to each target in turn (sending its message on arrival), for its ease-in plus hold duration, then finish.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    [Serializable]
    public class CinematicTarget
    {
        public Transform TargetTransform;
        public float EaseInDuration = 1f;
        public float HoldDuration = 1f;
        public float Zoom = 1f;
        public EaseType EaseType = EaseType.EaseOut;
        public string SendMessageName, SendMessageParam;
    }

    public class ProCamera2DCinematics : BasePC2D
    {
        public List<CinematicTarget> CinematicTargets = new List<CinematicTarget>();
        public bool UseNumericBoundaries;
        public bool UseLetterbox = true;
        public UnityEvent OnCinematicStarted = new UnityEvent();
        public UnityEvent OnCinematicFinished = new UnityEvent();

        int index;
        float time;
        bool skipHold, sent;
        Vector3 from;

        public bool IsPlaying { get; private set; }

        public void AddCinematicTarget(Transform targetTransform, float easeInDuration = 1f, float holdDuration = 1f, float zoom = 1f, EaseType easeType = EaseType.EaseOut)
        {
            CinematicTargets.Add(new CinematicTarget { TargetTransform = targetTransform, EaseInDuration = easeInDuration, HoldDuration = holdDuration, Zoom = zoom, EaseType = easeType });
        }

        public void Play()
        {
            if (IsPlaying || CinematicTargets.Count == 0) return;
            IsPlaying = true;
            OnCinematicStarted.Invoke();
            GoTo(0);
        }

        public void Stop()
        {
            if (!IsPlaying) return;
            IsPlaying = false;
            OnCinematicFinished.Invoke();
        }

        public void GoToNextTarget() => skipHold = true;

        void GoTo(int i)
        {
            index = i;
            time = 0f;
            skipHold = sent = false;
            if (Cam != null) from = Cam.transform.position;
        }

        void Update()
        {
            if (!IsPlaying) return;
            if (index >= CinematicTargets.Count) { Stop(); return; }
            CinematicTarget t = CinematicTargets[index];
            time += Time.deltaTime;
            if (t != null && t.TargetTransform != null && Cam != null)
            {
                Vector3 p = t.TargetTransform.position;
                float k = t.EaseInDuration > 0f ? Mathf.Clamp01(time / t.EaseInDuration) : 1f;
                // The move is linear in x and y, and Zoom, EaseType, UseLetterbox and
                // UseNumericBoundaries are never applied, unlike ProCamera2D, which eases by
                // EaseType, zooms and can show a letterbox.
                Cam.transform.position = new Vector3(from.x + (p.x - from.x) * k, from.y + (p.y - from.y) * k, from.z);
            }
            float ease = t != null ? t.EaseInDuration : 0f;
            if (time < ease) return;
            if (!sent && (sent = true) && t != null && t.TargetTransform != null && !string.IsNullOrEmpty(t.SendMessageName))
                t.TargetTransform.SendMessage(t.SendMessageName, t.SendMessageParam);
            if (skipHold || (t != null && t.HoldDuration >= 0f && time >= ease + t.HoldDuration))
            {
                if (index + 1 < CinematicTargets.Count) GoTo(index + 1);
                else Stop();
            }
        }
    }
}
