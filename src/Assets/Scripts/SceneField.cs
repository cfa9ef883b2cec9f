/*
 * Serializable wrapper around a scene name that converts implicitly to that string, so it can be
 * passed wherever a scene name is expected.
 */
using System;
using UnityEngine;

namespace Utilities
{
    [Serializable]
    public class SceneField
    {
        [SerializeField] private string sceneName;

        public string SceneName { get { return sceneName; } }

        public static implicit operator string(SceneField sceneField)
        {
            return sceneField.SceneName;
        }
    }
}
