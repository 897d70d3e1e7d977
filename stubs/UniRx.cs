// Stand-in for UniRx: the members the game calls, handed on to System.Reactive, with the main
// thread being the engine's frame step.
using System;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        /// <summary>As in UniRx, the timer fires on the main thread.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime).ObserveOnMainThread();

        /// <summary>Runs the function on the thread pool.</summary>
        public static IObservable<T> Start<T>(Func<T> function) => Rx.Start(function);

        /// <summary>Delivers on the next frame step.</summary>
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) =>
            Rx.Create<T>(observer => source.Subscribe(
                value => UnityEngine.Host.Post(() => observer.OnNext(value)),
                error => UnityEngine.Host.Post(() => observer.OnError(error)),
                () => UnityEngine.Host.Post(observer.OnCompleted)));
    }
}
