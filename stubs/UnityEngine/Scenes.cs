// Stand-in for UnityEngine.SceneManagement: scenes the host registered (Engine.RegisterScene),
// loaded single or additive at the end of the frame, unloaded, with sceneUnloaded.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly Engine.SceneData m_Data;
        internal Scene(Engine.SceneData data) { m_Data = data; }
        public string name { get { return m_Data?.name; } }
        public int buildIndex { get { return m_Data == null ? -1 : m_Data.buildIndex; } }
        public bool isLoaded { get { return m_Data != null && m_Data.loaded; } }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene> sceneUnloaded;
        /// <summary>
        /// Clears every sceneUnloaded subscriber at once; Unity's SceneManager has no such member,
        /// so only this stub's host can do it.
        /// </summary>
        internal static void reset() { sceneUnloaded = null; }
        internal static void raiseUnloaded(Scene s) { sceneUnloaded?.Invoke(s); }

        public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }
        public static void LoadScene(string sceneName) { Engine.queueSceneLoad(sceneName, -1, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { Engine.queueSceneLoad(null, sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Engine.queueSceneLoad(null, sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Engine.queueSceneLoad(sceneName, -1, mode); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return Engine.queueSceneUnload(sceneName); }
    }
}
