/*
 * Single-consumer work queue: Wakeup(item) enqueues, and if no worker is active it starts DoWork
 * on a thread-pool thread. DoWork hands items to Work until the queue is empty, Work returns
 * false, or Cancel is seen. _Running is a 0/1 flag, switched with Interlocked, that stops a second
 * worker from being scheduled. Wakeup() with no item runs DoWork on the caller's thread, which
 * resumes a queue whose Work returned false.
 */
using System.Threading;
using System;
using System.Collections.Generic;

namespace SwallowNet {
    public delegate bool QueueTaskWorkHandler<T>(T item);

    public class QueueTask<T> where T : class {
        private int _Running;
        private Queue<T> _Queue;
        private Action _TaskAction;
        private WaitCallback _ThreadAction;
        private bool _Canceled;
        private int _MaxItemCount;

        public QueueTask() : this(0) { }
        /// <summary>
        /// A maxItemCount of 0 means unbounded; otherwise an item that arrives when the queue is
        /// full is dropped.
        /// </summary>
        public QueueTask(int maxItemCount)
        {
            _MaxItemCount = maxItemCount;
            _Queue = new Queue<T>();
            _TaskAction = DoWork;
            _ThreadAction = (state) => { DoWork(); };
        }

        public QueueTaskWorkHandler<T> Work { get; set; }

        public void Wakeup(T item)
        {
            if (_Canceled) { return; } // 已经退出

            if (Work == null) { throw new Exception("Work cound not be null."); }

            if (item != null)
            {
                lock (_Queue)
                {
                    if (_MaxItemCount == 0 || _Queue.Count < _MaxItemCount)
                    {
                        _Queue.Enqueue(item);
                    }
                    else
                    {
                        return;
                    }
                    // Only the caller that switches _Running from 0 to 1 schedules a worker. The
                    // flag goes back to 0 only when DoWork finds the queue empty, so after Work
                    // returns false, Wakeup(item) only enqueues until Wakeup() drains the queue.
                    if (Interlocked.CompareExchange(ref _Running, 1, 0) == 0)
                    {
                        InternalDoWork();
                    }
                }
            }
            else
            {
                // Runs on the calling thread without checking or setting _Running.
                DoWork();
            }

        }

        public void Cancel()
        {
            _Canceled = true;
        }

        private void InternalDoWork()
        {
            ThreadPool.QueueUserWorkItem(_ThreadAction);
        }

        public void Wakeup()
        {
            Wakeup(null);
        }

        private void DoWork()
        {

            while (true)
            {
                T item = null;
                lock (_Queue)
                {
                    if (_Canceled)
                    {
                        _Queue.Clear();
                        break;
                    }
                    if (_Queue.Count > 0)
                    {
                        item = _Queue.Dequeue();
                    }
                    if (item == null)
                    {
                        Interlocked.Exchange(ref _Running, 0);
                        break;
                    }
                }
                // Work runs outside the lock, so Wakeup can keep enqueuing while an item is
                // processed.
                if (Work(item) == false)
                {
                    break;
                }
            }
        }
    }
}
