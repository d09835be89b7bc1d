// Stand-in for UniTask (Cysharp.Threading.Tasks): async over the stand-in's frame loop. Tasks are .NET
// tasks; every continuation runs on the frame loop, also when the task completed on another thread.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming { Update, LastPostLateUpdate }

    [AsyncMethodBuilder(typeof(UniTaskBuilder))]
    public readonly struct UniTask
    {
        readonly Task task;
        internal UniTask(Task task) => this.task = task;
        public Awaiter GetAwaiter() => new(task ?? Task.CompletedTask);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Task task;
            internal Awaiter(Task task) => this.task = task;
            public bool IsCompleted => task.IsCompleted;
            public void GetResult() => task.GetAwaiter().GetResult();
            public void OnCompleted(Action continuation) => UnsafeOnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => EngineLoop.RunAfter(task, continuation);
        }

        /// <summary>Completes in the next frame; a cancelled token makes the await throw.</summary>
        public static UniTask Yield(PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            // The timing is ignored: every yield resumes from the same frame-loop queue on the
            // next frame, whereas UniTask resumes at the chosen PlayerLoopTiming.
            var source = new TaskCompletionSource();
            EngineLoop.Context.Post(_ =>
            {
                if (cancellationToken.IsCancellationRequested) source.SetCanceled(cancellationToken);
                else source.SetResult();
            }, null);
            return new UniTask(source.Task);
        }

        public static UniTask NextFrame() => Yield();

        public static async UniTask WaitWhile(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            while (predicate()) await Yield(timing, cancellationToken);
        }

        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) =>
            WaitWhile(() => !predicate(), timing, cancellationToken);
    }

    [AsyncMethodBuilder(typeof(UniTaskBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly Task<T> task;
        internal UniTask(Task<T> task) => this.task = task;
        /// <summary>
        /// A default UniTask&lt;T&gt; has no task here, so awaiting it throws, whereas in UniTask
        /// it is already completed with the default value.
        /// </summary>
        public Awaiter GetAwaiter() => new(task);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Task<T> task;
            internal Awaiter(Task<T> task) => this.task = task;
            public bool IsCompleted => task.IsCompleted;
            public T GetResult() => task.GetAwaiter().GetResult();
            public void OnCompleted(Action continuation) => UnsafeOnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => EngineLoop.RunAfter(task, continuation);
        }
    }

    /// <summary>Fire and forget: an exception is logged, as UniTask does.</summary>
    [AsyncMethodBuilder(typeof(UniTaskVoidBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    public class UniTaskCompletionSource
    {
        readonly TaskCompletionSource source = new();
        public UniTask Task => new(source.Task);
        public bool TrySetResult() => source.TrySetResult();
    }

    public struct UniTaskBuilder
    {
        AsyncTaskMethodBuilder builder;
        public static UniTaskBuilder Create() => new() { builder = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new(builder.Task);
        public void Start<S>(ref S stateMachine) where S : IAsyncStateMachine => builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => builder.SetStateMachine(stateMachine);
        public void SetResult() => builder.SetResult();
        public void SetException(Exception exception) => builder.SetException(exception);
        public void AwaitOnCompleted<A, S>(ref A awaiter, ref S stateMachine) where A : INotifyCompletion where S : IAsyncStateMachine =>
            builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<A, S>(ref A awaiter, ref S stateMachine) where A : ICriticalNotifyCompletion where S : IAsyncStateMachine =>
            builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct UniTaskBuilder<T>
    {
        AsyncTaskMethodBuilder<T> builder;
        public static UniTaskBuilder<T> Create() => new() { builder = AsyncTaskMethodBuilder<T>.Create() };
        public UniTask<T> Task => new(builder.Task);
        public void Start<S>(ref S stateMachine) where S : IAsyncStateMachine => builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => builder.SetStateMachine(stateMachine);
        public void SetResult(T result) => builder.SetResult(result);
        public void SetException(Exception exception) => builder.SetException(exception);
        public void AwaitOnCompleted<A, S>(ref A awaiter, ref S stateMachine) where A : INotifyCompletion where S : IAsyncStateMachine =>
            builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<A, S>(ref A awaiter, ref S stateMachine) where A : ICriticalNotifyCompletion where S : IAsyncStateMachine =>
            builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct UniTaskVoidBuilder
    {
        UniTaskBuilder builder;
        public static UniTaskVoidBuilder Create() => new() { builder = UniTaskBuilder.Create() };
        public UniTaskVoid Task => default;
        public void Start<S>(ref S stateMachine) where S : IAsyncStateMachine => builder.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => builder.SetStateMachine(stateMachine);
        public void SetResult() => builder.SetResult();

        public void SetException(Exception exception)
        {
            if (exception is not OperationCanceledException) Debug.LogException(exception);
            builder.SetResult();
        }

        public void AwaitOnCompleted<A, S>(ref A awaiter, ref S stateMachine) where A : INotifyCompletion where S : IAsyncStateMachine =>
            builder.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<A, S>(ref A awaiter, ref S stateMachine) where A : ICriticalNotifyCompletion where S : IAsyncStateMachine =>
            builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }
}
