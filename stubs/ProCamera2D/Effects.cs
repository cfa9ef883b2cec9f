// Stand-in for ProCamera2D: shakes and screen transitions keep their state and end on the host's clock.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public enum TransitionsFXShaders { Fade, Wipe, Blinds, Shutters, Circle, Pixelate, Dissolve, Diamonds, Texture }

    public class ShakePreset : ScriptableObject
    {
        public float Duration = .5f;
    }

    public class ProCamera2DShake : BasePC2D
    {
        static ProCamera2DShake instance;
        public static ProCamera2DShake Instance => Find(ref instance);

        public List<ShakePreset> ShakePresets = new List<ShakePreset>();
        public Action OnShakeCompleted;
        float shakeLeft;

        public bool IsShaking => shakeLeft > 0f;
        public bool IsConstantShaking { get; private set; }

        protected override void Awake() { base.Awake(); instance = this; }

        public void Shake(int presetIndex) { if (presetIndex >= 0 && presetIndex < ShakePresets.Count) Shake(ShakePresets[presetIndex]); }

        public void Shake(string presetName) => Shake(ShakePresets.Find(p => p != null && p.name == presetName));

        /// <summary>
        /// Only a countdown starts here and the camera never moves, unlike ProCamera2D, whose shake
        /// offsets the camera.
        /// </summary>
        public void Shake(ShakePreset preset) { if (preset != null) shakeLeft = Mathf.Max(preset.Duration, 1e-6f); }

        public void StopShaking() => shakeLeft = 0f;

        /// <summary>
        /// Only the flag is set and presetIndex is ignored, unlike ProCamera2D, which keeps shaking
        /// the camera until told to stop.
        /// </summary>
        public void ConstantShake(int presetIndex = 0) => IsConstantShaking = true;

        public void StopConstantShaking(float duration = .3f) => IsConstantShaking = false;

        void Update()
        {
            if (shakeLeft <= 0f) return;
            shakeLeft -= Time.deltaTime;
            if (shakeLeft <= 0f) OnShakeCompleted?.Invoke();
        }
    }

    public class ProCamera2DTransitionsFX : BasePC2D
    {
        static ProCamera2DTransitionsFX instance;
        public static ProCamera2DTransitionsFX Instance => Find(ref instance);

        public TransitionsFXShaders TransitionShaderEnter, TransitionShaderExit;
        public float DurationEnter = .5f, DelayEnter, DurationExit = .5f, DelayExit;
        public Color BackgroundColorEnter = Color.black, BackgroundColorExit = Color.black;
        public Action OnTransitionEnterStarted, OnTransitionEnterEnded, OnTransitionExitStarted, OnTransitionExitEnded, OnTransitionStarted, OnTransitionEnded;

        bool? entering;
        float left;

        protected override void Awake() { base.Awake(); instance = this; }

        public void TransitionEnter() => Begin(true, DelayEnter + DurationEnter, OnTransitionEnterStarted);

        public void TransitionExit() => Begin(false, DelayExit + DurationExit, OnTransitionExitStarted);

        /// <summary>
        /// Empty in this stub, unlike ProCamera2D, which reapplies the chosen shaders and colours
        /// to its materials.
        /// </summary>
        public void UpdateTransitionsShaders() { }

        public void UpdateTransitionsColor() { }

        void Begin(bool enter, float time, Action started)
        {
            entering = enter;
            left = time;
            OnTransitionStarted?.Invoke();
            started?.Invoke();
        }

        void Update()
        {
            if (!entering.HasValue) return;
            left -= Time.unscaledDeltaTime;
            if (left > 0f) return;
            bool enter = entering.Value;
            entering = null;
            (enter ? OnTransitionEnterEnded : OnTransitionExitEnded)?.Invoke();
            OnTransitionEnded?.Invoke();
        }
    }
}
