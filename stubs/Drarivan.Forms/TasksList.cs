// Stand-in for TasksList of the maker's Forms API layer (namespace DrarivanFormsApi), which ZonalOCR
// (FileProcessing, ProgressDialogModel, ClearResourcesHelper) uses and the tree lacks. Written
// from those callers: one shared pool of recognition tasks with one cancellation token, so a single
// Cancel stops every running task that checks it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DrarivanFormsApi
{
    public sealed class TasksList : IDisposable
    {
        private static readonly Lazy<TasksList> instance = new Lazy<TasksList>(() => new TasksList());
        private readonly List<Task> tasks = new List<Task>();
        private readonly object sync = new object();
        private CancellationTokenSource cancellation = new CancellationTokenSource();

        private TasksList()
        {
        }

        public static TasksList Instance
        {
            get { return instance.Value; }
        }

        /// <summary>The token every task of the pool checks.</summary>
        public CancellationToken ct
        {
            get { lock (sync) { return cancellation.Token; } }
        }

        public Task StartNew(Action action)
        {
            lock (sync)
            {
                var task = Task.Factory.StartNew(action, cancellation.Token);
                tasks.Add(task);
                return task;
            }
        }

        public int GetWorkingTasksCount()
        {
            lock (sync)
            {
                return tasks.Count(t => !t.IsCompleted);
            }
        }

        /// <summary>Asks every task to stop.</summary>
        public void Cancel()
        {
            lock (sync)
            {
                cancellation.Cancel();
            }
        }

        /// <summary>Asks every task to stop and waits until none runs.</summary>
        public void WaitCancel()
        {
            Task[] running;
            lock (sync)
            {
                cancellation.Cancel();
                running = tasks.Where(t => !t.IsCompleted).ToArray();
            }

            try
            {
                Task.WaitAll(running);
            }
            catch (AggregateException)
            {
                // Cancelled or failed tasks end the wait just the same.
            }
        }

        /// <summary>Forgets the finished tasks; after a cancel, the next tasks get a fresh token.</summary>
        public void Clear()
        {
            lock (sync)
            {
                tasks.RemoveAll(t => t.IsCompleted);
                if (cancellation.IsCancellationRequested && tasks.Count == 0)
                {
                    cancellation.Dispose();
                    cancellation = new CancellationTokenSource();
                }
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                tasks.Clear();
                cancellation.Dispose();
                cancellation = new CancellationTokenSource();
            }
        }
    }
}
