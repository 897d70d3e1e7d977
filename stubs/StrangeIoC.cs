// Stand-in for StrangeIoC's signals (strange.extensions.signal.impl): listeners and dispatch.
using System;

namespace strange.extensions.signal.impl
{
    public class Signal<T>
    {
        Action<T> listener;
        /// <summary>
        /// A repeated callback runs twice here; StrangeIoC adds it only once.
        /// </summary>
        public void AddListener(Action<T> callback) => listener += callback;
        public void RemoveListener(Action<T> callback) => listener -= callback;
        public void Dispatch(T type1) => listener?.Invoke(type1);
    }

    public class Signal<T, U>
    {
        Action<T, U> listener;
        public void AddListener(Action<T, U> callback) => listener += callback;
        public void RemoveListener(Action<T, U> callback) => listener -= callback;
        public void Dispatch(T type1, U type2) => listener?.Invoke(type1, type2);
    }
}
