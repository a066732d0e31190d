// Replacement for the UniRx library: its operators hand the work on to System.Reactive; its timers and
// per-frame sources run on the engine stand-in's frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    /// <summary>
    /// Lacks the == and != operators and the GetHashCode override that UniRx's Unit has.
    /// </summary>
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = new Unit();

        public bool Equals(Unit other) { return true; }

        public override string ToString() { return "()"; }
    }

    /// <summary>
    /// Holds only the raw message and the body text; UniRx's also carries the status code, the
    /// response headers and the WWW object.
    /// </summary>
    public class WWWErrorException : Exception
    {
        public WWWErrorException(string rawErrorMessage, string text) : base(rawErrorMessage)
        {
            RawErrorMessage = rawErrorMessage;
            Text = text;
        }

        public string RawErrorMessage { get; private set; }

        public string Text { get; private set; }
    }

    /// <summary>
    /// Offers only Add and Dispose; UniRx's also has Remove, Clear and Count.
    /// </summary>
    public sealed class CompositeDisposable : IDisposable
    {
        private readonly System.Reactive.Disposables.CompositeDisposable inner = new System.Reactive.Disposables.CompositeDisposable();

        public void Add(IDisposable item) { inner.Add(item); }

        public bool IsDisposed { get { return inner.IsDisposed; } }

        public void Dispose() { inner.Dispose(); }
    }

    public class ReactiveProperty<T> : IObservable<T>
    {
        private readonly System.Reactive.Subjects.Subject<T> changed = new System.Reactive.Subjects.Subject<T>();
        private T value;

        public ReactiveProperty() { }

        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value
        {
            get { return value; }
            set
            {
                if (!EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    this.value = value;
                    changed.OnNext(value);
                }
            }
        }

        /// <summary>The current value first, then each change.</summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(value);
            return changed.Subscribe(observer);
        }
    }

    public static class Observable
    {
        /// <summary>Emits the frame count once a frame.</summary>
        public static IObservable<long> EveryUpdate()
        {
            // Emits Time.frameCount, whereas UniRx's EveryUpdate counts 0, 1, 2... from the
            // subscription.
            return Rx.Create<long>(o => Engine.OnFrame(() => o.OnNext(Time.frameCount)));
        }

        /// <summary>Fires once after that much engine time.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return Rx.Create<long>(o =>
            {
                var due = Time.time + (float)dueTime.TotalSeconds - 0.0001f;
                IDisposable frame = null;
                frame = Engine.OnFrame(() =>
                {
                    if (Time.time >= due)
                    {
                        frame.Dispose();
                        o.OnNext(0);
                        o.OnCompleted();
                    }
                });
                return frame;
            });
        }

        /// <summary>Counts 0, 1, 2... once each period of engine time.</summary>
        public static IObservable<long> Interval(TimeSpan period)
        {
            return Rx.Create<long>(o =>
            {
                var seconds = (float)period.TotalSeconds;
                var next = Time.time + seconds - 0.0001f;
                long count = 0;
                return Engine.OnFrame(() =>
                {
                    while (Time.time >= next)
                    {
                        next += seconds;
                        o.OnNext(count++);
                    }
                });
            });
        }

        public static IObservable<T> Return<T>(T value) { return Rx.Return(value); }

        public static IObservable<T> Throw<T>(Exception error) { return Rx.Throw<T>(error); }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) { return Rx.Where(source, predicate); }

        public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, R> selector) { return Rx.Select(source, selector); }

        public static IObservable<R> SelectMany<T, R>(this IObservable<T> source, Func<T, IObservable<R>> selector) { return Rx.SelectMany(source, selector); }

        /// <summary>
        /// An empty source just completes here, whereas UniRx's First raises
        /// InvalidOperationException.
        /// </summary>
        public static IObservable<T> First<T>(this IObservable<T> source) { return Rx.Take(source, 1); }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) { return Rx.Do(source, onNext); }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) { return Rx.Do(source, onNext, onError); }

        public static IObservable<Unit> WhereIsTrue(this IObservable<bool> source)
        {
            return Rx.Select(Rx.Where(source, x => x), _ => Unit.Default);
        }

        /// <summary>On an error of that type: calls the action and completes instead.</summary>
        public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> errorAction)
            where TException : Exception
        {
            return Rx.Catch(source, (TException e) =>
            {
                errorAction(e);
                return Rx.Empty<T>();
            });
        }

        /// <summary>The current value at once, then each change, polled once a frame.</summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
            where TSource : class
        {
            // Never completes on its own, whereas UniRx completes it once a watched engine object
            // is destroyed.
            return Rx.Create<TProperty>(o =>
            {
                var last = propertySelector(source);
                o.OnNext(last);
                return Engine.OnFrame(() =>
                {
                    var current = propertySelector(source);
                    if (!EqualityComparer<TProperty>.Default.Equals(last, current))
                    {
                        last = current;
                        o.OnNext(current);
                    }
                });
            });
        }

        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        /// <summary>Disposed when the component's object is destroyed.</summary>
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (component == null)
            {
                disposable.Dispose();
                return disposable;
            }
            component.gameObject.Destroying += () => disposable.Dispose();
            return disposable;
        }

        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return Rx.Create<Unit>(o =>
            {
                UnityEngine.Events.UnityAction call = () => o.OnNext(Unit.Default);
                button.onClick.AddListener(call);
                return System.Reactive.Disposables.Disposable.Create(() => button.onClick.RemoveListener(call));
            });
        }

        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
        {
            return FromEvent(toggle.onValueChanged, toggle.isOn);
        }

        public static IObservable<string> OnValueChangedAsObservable(this InputField inputField)
        {
            return FromEvent(inputField.onValueChanged, inputField.text);
        }

        private static IObservable<T> FromEvent<T>(UnityEngine.Events.UnityEvent<T> unityEvent, T current)
        {
            return Rx.Create<T>(o =>
            {
                UnityEngine.Events.UnityAction<T> call = o.OnNext;
                o.OnNext(current);
                unityEvent.AddListener(call);
                return System.Reactive.Disposables.Disposable.Create(() => unityEvent.RemoveListener(call));
            });
        }

        public static IDisposable SubscribeToText(this IObservable<string> source, Text text)
        {
            return source.Subscribe(x => text.text = x);
        }

        public static IDisposable SubscribeToInteractable(this IObservable<bool> source, Selectable selectable)
        {
            return source.Subscribe(x => selectable.interactable = x);
        }
    }
}

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        /// <summary>Emits once when the object is destroyed (at once if it already is).</summary>
        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject)
        {
            return Rx.Create<Unit>(o =>
            {
                if (gameObject == null)
                {
                    o.OnNext(Unit.Default);
                    o.OnCompleted();
                    return System.Reactive.Disposables.Disposable.Empty;
                }
                var done = false;
                Action fire = () =>
                {
                    if (!done)
                    {
                        done = true;
                        o.OnNext(Unit.Default);
                        o.OnCompleted();
                    }
                };
                gameObject.Destroying += fire;
                return System.Reactive.Disposables.Disposable.Create(() => gameObject.Destroying -= fire);
            });
        }

        public static IObservable<Unit> OnDestroyAsObservable(this Component component)
        {
            return component.gameObject.OnDestroyAsObservable();
        }
    }
}
