// Stand-in for Unity's engine (UnityEngine): Application, Debug, Input, the camera and the
// inspector attributes. Not Unity's code.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static string identifier = string.Empty;

        public static void OpenURL(string url)
        {
            Engine.Out.WriteLine("[url] " + url);
        }

        public static void Quit()
        {
            Engine.Quit();
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return SceneManagement.SceneManager.LoadSceneAsync(levelName);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Out.WriteLine("[log] " + message);
        }

        public static void LogWarning(object message)
        {
            Engine.Out.WriteLine("[warning] " + message);
        }
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    // A key pressed by the host is down during the next frame only.
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.keysDown.Contains(key);
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main { get; internal set; }

        public float aspect = 16f / 9f;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
