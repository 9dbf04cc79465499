// Stand-in for Unity (UnityEngine): MonoBehaviour with coroutines and Invoke, the yield
// instructions, Time and Debug.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool live;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineHost.StartRoutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = EngineHost.FindMethod(GetType(), methodName, 0);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method");
                return null;
            }
            return EngineHost.StartRoutine(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            EngineHost.StopRoutines(this, methodName, null);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                EngineHost.StopRoutines(this, null, routine);
        }

        public void Invoke(string methodName, float time)
        {
            EngineHost.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineHost.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            EngineHost.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            EngineHost.CancelInvokes(this, methodName);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal object waiting;
        internal float resumeAt;
        internal int lastFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Unlike Unity's Time.fixedDeltaTime, this can't be set by game code; the host sets it to
        /// the frame time each frame.
        /// </summary>
        public static float fixedDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static partial class Debug
    {
        public static void Log(object message)
        {
            EngineHost.Log(message == null ? "Null" : message.ToString());
        }

        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogWarning(object message)
        {
            EngineHost.Log("Warning: " + message);
        }

        public static void LogError(object message)
        {
            EngineHost.Log("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            EngineHost.Log("Exception: " + exception);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            EngineHost.pendingScene = sceneBuildIndex;
        }

        public static void LoadScene(string sceneName)
        {
            EngineHost.pendingScene = EngineHost.SceneIndex(sceneName);
        }
    }
}
