/*
 * An asset that maps a from/to pair of Spine animations to a transition animation. Init must run
 * before GetTransition, because the lookup dictionary starts empty and is rebuilt from the
 * serialized list there.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

[CreateAssetMenu(fileName = "AnimationTransitionDictionary", menuName = "Spine/Animation Transition Dictionary", order = 1)]
public class AnimationTransitionDictionary : ScriptableObject
{
    [SerializeField] List<SerializedEntry> transitions = new List<SerializedEntry>();
    readonly Dictionary<AnimationStateData.AnimationPair, Spine.Animation> dictionary = new Dictionary<AnimationStateData.AnimationPair, Spine.Animation>();

    [System.Serializable]
    public struct SerializedEntry
    {
        public AnimationReferenceAsset from, to, transition;
        public bool startOnFrame;
    }


    public void Init()
    {
        dictionary.Clear();
        foreach (var entry in transitions)
        {
            var pair = new AnimationStateData.AnimationPair(entry.from.Animation, entry.to.Animation);
            // Dictionary.Add throws on a repeated from/to pair, so each pair may appear only once
            // in the list.
            dictionary.Add(pair, entry.transition.Animation);
        }
    }

    public Spine.Animation GetTransition(Spine.Animation from, Spine.Animation to)
    {
        Spine.Animation transition;
        var pair = new AnimationStateData.AnimationPair(from, to);
        // With no entry, transition stays null, and that is what the caller gets.
        dictionary.TryGetValue(pair, out transition);
          
        return transition;
    }

    public bool StartOnFrame(Spine.Animation animation)
    {
        for (int i = 0; i < transitions.Count; i++)
        {
            // Scans the serialized list, so it works without Init; the first entry with this
            // transition decides.
            if (transitions[i].transition.Animation == animation)
                return transitions[i].startOnFrame;
        }

        return false;
    }
}
