// Stand-in for the Unity engine (the host, not rebuilt here): scene loading through the host's
// registered scenes, and the options menu's slider.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }
        public Scene(string name) { this.name = name; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>The scene is loaded at the start of the next frame.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.QueueLoad(sceneName, mode);

        internal static void Loaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);
    }
}

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public float minValue = 0f, maxValue = 1f;
        float current;

        public event Action<float> onValueChanged;

        public float value
        {
            get => current;
            set
            {
                value = Math.Clamp(value, minValue, maxValue);
                if (value == current) return;
                current = value;
                onValueChanged?.Invoke(value);
            }
        }
    }
}
