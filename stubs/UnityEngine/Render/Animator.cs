// Stand-in for UnityEngine.Animator: bool and trigger parameters and the state named by Play are kept; no clips run.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class AnimationClip : Object { }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public class Animator : Behaviour
    {
        static readonly ConditionalWeakTable<Animator, Dictionary<string, bool>> table = new ConditionalWeakTable<Animator, Dictionary<string, bool>>();
        Dictionary<string, bool> parameters => table.GetOrCreateValue(this);
        string state = "";

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out bool b) && b;
        /// <summary>
        /// The trigger stays true until it is overwritten, since nothing consumes it, unlike Unity,
        /// where a transition resets it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => state = stateName;

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new[] { new AnimatorClipInfo { clip = new AnimationClip { name = state }, weight = 1f } };
        }
    }
}
