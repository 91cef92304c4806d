// Stand-in for Unity's UnityEngine.Events: listeners kept in order, removed by an equal delegate.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected List<Delegate> calls = new List<Delegate>();

        // For Instantiate: listeners on copied objects are moved to the copies.
        internal UnityEventBase Copy(Func<object, object> remap)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            // Listeners added in code are carried to the copy here; Unity's Instantiate keeps only
            // persistent, inspector-set listeners, not AddListener ones.
            copy.calls = calls.ConvertAll(d =>
            {
                object target = remap(d.Target);
                return ReferenceEquals(target, d.Target) ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method);
            });
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            calls.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            calls.Remove(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
                call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            calls.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            calls.Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
                call(arg0);
        }
    }
}
