// Stand-in for the engine's UnityEngine.MonoBehaviour: coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new System.NullReferenceException("routine is null");
            if (m_destroyed || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineRunner.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (!(routine is null) && routine.m_owner == this) CoroutineRunner.Finish(routine);
        }

        public void StopCoroutine(IEnumerator routine) { CoroutineRunner.Stop(this, routine); }

        public void StopAllCoroutines() { CoroutineRunner.StopAll(this); }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.s_invokes.Add(new EngineLoop.InvokeEntry { owner = this, method = methodName, due = EngineLoop.s_time + time });
        }
    }
}
