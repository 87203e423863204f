// Stand-in for the engine's ScriptableObject (data assets; CreateInstance sends Awake and OnEnable).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            foreach (string message in new[] { "Awake", "OnEnable" })
            {
                System.Reflection.MethodInfo mi = EngineLoop.FindMethod(type, message, 0);
                if (mi != null) EngineLoop.Call(mi, so, null);
            }
            return so;
        }
    }
}
