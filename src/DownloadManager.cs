/*
 * Queues download actions and runs up to ten of them at once on ThreadPool threads. Request only
 * enqueues. Each Update call moves queued actions into slots whose MThread is missing or idle. A
 * slot stays busy until its action returns or throws, and a throw is logged. Dispose detaches
 * Update from Events.UpdateEvent, after which queued actions stop being started.
 */
using System.Collections.Generic;
using System.Threading;

public class DownloadManager : Singleton<DownloadManager>
{
    private Queue<System.Action> actionQueue = new Queue<System.Action>();

    class MThread
    {
        public bool running;
        private System.Action action;
        private object lockObject = new object(); //线程锁

        public void SetAction(System.Action action)
        {
            // Update only calls this on idle slots; running is set before the work item is queued,
            // so the slot is not handed a second action meanwhile.
            if (running) return;
            lock (lockObject)
            {
                running = true;
            }

            this.action = action;
            // Pool threads are background threads, so downloads in flight do not keep the process
            // alive.
            ThreadPool.QueueUserWorkItem(Run);
        }

        private void Run(object state)
        {
            if (action != null)
            {
                try
                {
                    action.Invoke();
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }

            // running is cleared only after the action returns or throws, so the slot can take new
            // work on the next Update.
            action = null;
            lock (lockObject)
            {
                running = false;
            }
        }
    }

    private MThread[] threads = new MThread[10];


    public void Request(System.Action action)
    {
        actionQueue.Enqueue(action);
    }

    public void Update()
    {
        if (actionQueue.Count >= 0)
        {
            for (int i = 0; i < threads.Length; i++)
            {
                MThread mThread = threads[i];
                if (mThread == null || !mThread.running)
                {
                    if (actionQueue.Count > 0)
                    {
                        System.Action action = actionQueue.Dequeue();
                        if (mThread == null)
                        {
                            mThread = new MThread();
                            threads[i] = mThread;
                        }

                        mThread.SetAction(action);
                    }
                }
            }
        }
    }

    public override void Dispose()
    {
        Events.UpdateEvent -= Singleton<DownloadManager>.Instance.Update;
    }
}
