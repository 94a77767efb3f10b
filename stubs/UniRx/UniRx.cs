// Stand-in for UniRx (old 5.x API): observables, Subject, ReactiveProperty and UnityEvent.AsObservable.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UniRx
{
    public interface IObservable<T> : System.IObservable<T> { }

    public interface IReactiveProperty<T> : IObservable<T>
    {
        T Value { get; set; }
    }

    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = new Unit();
        public bool Equals(Unit other) { return true; }
        public override string ToString() { return "()"; }
    }

    // Keeps a list of observers and removes one when its subscription is disposed.
    public class Subject<T> : IObservable<T>, IObserver<T>
    {
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        bool stopped;

        public void OnNext(T value)
        {
            if (stopped) return;
            foreach (IObserver<T> o in observers.ToArray()) o.OnNext(value);
        }

        public void OnError(Exception error)
        {
            if (stopped) return;
            stopped = true;
            foreach (IObserver<T> o in observers.ToArray()) o.OnError(error);
            observers.Clear();
        }

        public void OnCompleted()
        {
            if (stopped) return;
            stopped = true;
            foreach (IObserver<T> o in observers.ToArray()) o.OnCompleted();
            observers.Clear();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (stopped) { observer.OnCompleted(); return Disposable.Empty; }
            observers.Add(observer);
            return new Disposable(() => observers.Remove(observer));
        }
    }

    // A value that pushes itself to each new subscriber and notifies only when it changes.
    public class ReactiveProperty<T> : IReactiveProperty<T>
    {
        T value;
        readonly Subject<T> changed = new Subject<T>();

        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                changed.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            IDisposable d = changed.Subscribe(observer);
            observer.OnNext(value);
            return d;
        }

        public override string ToString() { return value == null ? "(null)" : value.ToString(); }
    }

    public sealed class Disposable : IDisposable
    {
        public static readonly IDisposable Empty = new Disposable(null);
        Action dispose;
        public Disposable(Action dispose) { this.dispose = dispose; }
        public void Dispose() { Action d = dispose; dispose = null; if (d != null) d(); }
    }

    sealed class Observer<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        readonly Action<Exception> onError;
        readonly Action onCompleted;
        public Observer(Action<T> onNext, Action<Exception> onError, Action onCompleted) { this.onNext = onNext; this.onError = onError; this.onCompleted = onCompleted; }
        public void OnNext(T value) { onNext(value); }
        public void OnError(Exception error) { if (onError != null) onError(error); else throw error; }
        public void OnCompleted() { if (onCompleted != null) onCompleted(); }
    }

    sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) { return subscribe(observer); }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new Observer<T>(onNext, null, null));
        }
    }

    public static class Observable
    {
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return new AnonymousObservable<T>(o => source.Subscribe(new Observer<T>(x => { if (predicate(x)) o.OnNext(x); }, o.OnError, o.OnCompleted)));
        }

        public static IObservable<T> AsObservable<T>(this IObservable<T> source)
        {
            return new AnonymousObservable<T>(o => source.Subscribe(o));
        }
    }

    public static class UnityEventExtensions
    {
        // Each subscription adds a listener to the event; disposing it removes the listener.
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent)
        {
            return new AnonymousObservable<Unit>(o =>
            {
                UnityAction call = () => o.OnNext(Unit.Default);
                unityEvent.AddListener(call);
                return new Disposable(() => unityEvent.RemoveListener(call));
            });
        }
    }
}
