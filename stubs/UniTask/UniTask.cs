// Stand-in for UniTask (Cysharp.Threading.Tasks): single-threaded tasks resumed inline or on EngineHost.Ticked, and the destroy token.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;
namespace Cysharp.Threading.Tasks
{
    class Promise
    {
        public bool Done; public ExceptionDispatchInfo Error; Action _next;
        public void OnCompleted(Action a) { if (Done) a(); else _next += a; }
        public void Complete(Exception e = null)
        {
            if (Done) return;
            Done = true; Error = e == null ? null : ExceptionDispatchInfo.Capture(e);
            var n = _next; _next = null; n?.Invoke();
        }
        public void Check() => Error?.Throw();
    }
    class Promise<T> : Promise { public T Result; }

    [AsyncMethodBuilder(typeof(UniTaskBuilder))]
    public readonly struct UniTask
    {
        readonly Promise _p;
        internal UniTask(Promise p) { _p = p; }
        public static UniTask CompletedTask => default;
        public static UniTask<T> FromResult<T>(T value) => new(value);
        public Awaiter GetAwaiter() => new(_p);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Promise _p;
            internal Awaiter(Promise p) { _p = p; }
            public bool IsCompleted => _p == null || _p.Done;
            public void GetResult() => _p?.Check();
            public void OnCompleted(Action a) { if (_p == null) a(); else _p.OnCompleted(a); }
            public void UnsafeOnCompleted(Action a) => OnCompleted(a);
        }

        /// <summary>
        /// This resumes on the next host tick and takes no timing argument, unlike UniTask's Yield
        /// overloads, which resume at a chosen PlayerLoop timing.
        /// </summary>
        public static UniTask Yield() { var p = new Promise(); Loop.Add(() => { p.Complete(); return true; }); return new(p); }

        /// <summary>
        /// UniTask's WaitUntil also takes a PlayerLoopTiming. This stub polls only on host ticks,
        /// and a cancelled token ends the wait with OperationCanceledException, as the library
        /// does.
        /// </summary>
        public static UniTask WaitUntil(Func<bool> predicate, CancellationToken cancellationToken = default)
        {
            var p = new Promise();
            Loop.Add(() =>
            {
                if (cancellationToken.IsCancellationRequested) p.Complete(new OperationCanceledException(cancellationToken));
                else try { if (predicate()) p.Complete(); } catch (Exception e) { p.Complete(e); }
                return p.Done;
            });
            return new(p);
        }

        public static UniTask WaitUntilCanceled(CancellationToken cancellationToken)
        {
            var p = new Promise();
            cancellationToken.Register(() => p.Complete());
            return new(p);
        }

        public UniTask<bool> SuppressCancellationThrow() => Suppress(this);
        static async UniTask<bool> Suppress(UniTask t)
        {
            try { await t; return false; }
            catch (OperationCanceledException) { return true; }
        }

        public void Forget()
        {
            var p = _p;
            p?.OnCompleted(() =>
            {
                try { p.Check(); }
                catch (OperationCanceledException) { }
                catch (Exception e) { Debug.LogException(e); }
            });
        }
    }

    [AsyncMethodBuilder(typeof(UniTaskBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly Promise<T> _p; readonly T _value;
        public UniTask(T value) { _p = null; _value = value; }
        internal UniTask(Promise<T> p) { _p = p; _value = default; }
        public Awaiter GetAwaiter() => new(this);
        public void Forget() => new UniTask(_p).Forget();
        public static implicit operator UniTask(UniTask<T> t) => new(t._p);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTask<T> _t;
            public Awaiter(UniTask<T> t) { _t = t; }
            public bool IsCompleted => _t._p == null || _t._p.Done;
            public T GetResult() { if (_t._p == null) return _t._value; _t._p.Check(); return _t._p.Result; }
            public void OnCompleted(Action a) { if (_t._p == null) a(); else _t._p.OnCompleted(a); }
            public void UnsafeOnCompleted(Action a) => OnCompleted(a);
        }
    }

    static class Loop
    {
        static List<Func<bool>> _items = new();
        static Loop() => EngineHost.Resetting += () => _items.Clear();
        public static void Add(Func<bool> item)
        {
            EngineHost.Ticked -= Tick;
            EngineHost.Ticked += Tick;
            _items.Add(item);
        }
        static void Tick()
        {
            var now = _items; _items = new();
            foreach (var item in now)
            {
                bool done = true;
                try { done = item(); }
                catch (Exception e) { Debug.LogException(e); }
                if (!done) _items.Add(item);
            }
        }
    }

    class Runner<TSM> where TSM : IAsyncStateMachine
    {
        public TSM Sm;
        public void Run() => Sm.MoveNext();
    }

    public struct UniTaskBuilder
    {
        Promise _p; Action _move;
        public static UniTaskBuilder Create() => default;
        public UniTask Task => new(_p ??= new Promise());
        public void Start<TSM>(ref TSM sm) where TSM : IAsyncStateMachine => sm.MoveNext();
        public void SetStateMachine(IAsyncStateMachine sm) { }
        public void SetResult() => (_p ??= new Promise()).Complete();
        public void SetException(Exception e) => (_p ??= new Promise()).Complete(e);
        public void AwaitOnCompleted<TA, TSM>(ref TA awaiter, ref TSM sm) where TA : INotifyCompletion where TSM : IAsyncStateMachine
        {
            if (_move == null) { _p ??= new Promise(); var r = new Runner<TSM>(); _move = r.Run; r.Sm = sm; }
            awaiter.OnCompleted(_move);
        }
        public void AwaitUnsafeOnCompleted<TA, TSM>(ref TA awaiter, ref TSM sm) where TA : ICriticalNotifyCompletion where TSM : IAsyncStateMachine
            => AwaitOnCompleted(ref awaiter, ref sm);
    }

    public struct UniTaskBuilder<T>
    {
        Promise<T> _p; Action _move;
        public static UniTaskBuilder<T> Create() => default;
        public UniTask<T> Task => new(_p ??= new Promise<T>());
        public void Start<TSM>(ref TSM sm) where TSM : IAsyncStateMachine => sm.MoveNext();
        public void SetStateMachine(IAsyncStateMachine sm) { }
        public void SetResult(T result) { _p ??= new Promise<T>(); _p.Result = result; _p.Complete(); }
        public void SetException(Exception e) => (_p ??= new Promise<T>()).Complete(e);
        public void AwaitOnCompleted<TA, TSM>(ref TA awaiter, ref TSM sm) where TA : INotifyCompletion where TSM : IAsyncStateMachine
        {
            if (_move == null) { _p ??= new Promise<T>(); var r = new Runner<TSM>(); _move = r.Run; r.Sm = sm; }
            awaiter.OnCompleted(_move);
        }
        public void AwaitUnsafeOnCompleted<TA, TSM>(ref TA awaiter, ref TSM sm) where TA : ICriticalNotifyCompletion where TSM : IAsyncStateMachine
            => AwaitOnCompleted(ref awaiter, ref sm);
    }

    public static class UniTaskCancellationExtensions
    {
        /// <summary>Cancelled when the component, or its object, is destroyed.</summary>
        public static CancellationToken GetCancellationTokenOnDestroy(this Component component) =>
            component.destroyed ? new CancellationToken(true) : (component.destroySource ??= new CancellationTokenSource()).Token;
    }
}
