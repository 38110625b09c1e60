// Stand-in for the Unity engine (UnityEngine.SceneManagement): only what this project calls.
namespace UnityEngine.SceneManagement
{
    // Valid for objects in the loaded scene; prefab assets have no scene.
    public struct Scene
    {
        private readonly string m_Name;

        internal Scene(string name) { m_Name = name; }

        public bool IsValid() => m_Name != null;
    }
}
