/*
 * Runs queued decompression actions on up to ten dedicated threads. Join only queues an action.
 * Update is hooked to Events.UpdateEvent when the singleton is first fetched; it hands each queued
 * action to a slot whose DecompressThread is missing or idle. That slot runs the action on a new
 * Thread and marks itself idle when done.
 */
using System;
using System.Threading;
using System.Collections.Generic;

using SevenZip;

using SevenZip.Compression.LZMA;
using UnityEngine;

public class DecompressThread
{
    public bool running;
    private System.Action action;

    private object lockObject = new object(); //线程锁

    private Thread thread;

    public void SetAction(System.Action action)
    {
        // A busy slot ignores the call; Update checks running before calling, so it only reaches
        // this with an idle slot.
        if (running) return;

        lock (lockObject)
        {
            // running is set before the thread starts, so the next Update does not give this slot
            // a second action.
            running = true;
        }


        this.action = action;
        thread = new Thread(Run);
        thread.Start();
    }

    /// <summary>
    /// Takes an object because Thread(Run) uses the parameterized start delegate; Start() passes
    /// null.
    /// </summary>
    private void Run(object state)
    {
        if (action != null)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception e)
            {
                // A throwing action is logged, and the slot still becomes free afterwards.
                Debug.LogException(e);
            }
        }


        // running is cleared after the action returns or throws, so Update can reuse this slot; the
        // thread field is cleared first, so it never drops the next thread that SetAction stores.
        action = null;
        thread = null;
        lock (lockObject)
        {
            running = false;
        }
    }
}


public class DecompressManager
{
    private static DecompressManager _instance;

    public static DecompressManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DecompressManager();
                //开始更新
                Events.UpdateEvent += _instance.Update;
            }

            return _instance;
        }
    }

    private DecompressThread[] threads = new DecompressThread[10];

    private Queue<System.Action> actionQueue = new Queue<System.Action>();

    public void Join(System.Action action)
    {
        actionQueue.Enqueue(action);
    }

    public void Update()
    {
        if (actionQueue.Count >= 0)
        {
            for (int i = 0; i < threads.Length; i++)
            {
                var mThread = threads[i];
                if (mThread == null || !mThread.running)
                {
                    if (actionQueue.Count > 0)
                    {
                        System.Action action = actionQueue.Dequeue();
                        if (mThread == null)
                        {
                            mThread = new DecompressThread();
                            threads[i] = mThread;
                        }

                        mThread.SetAction(action);
                    }
                }
            }
        }
    }

    public void Dispose()
    {
        // After this, the next Instance access builds a new manager and hooks it again; actions
        // already running keep going.
        Events.UpdateEvent -= _instance.Update;
        actionQueue.Clear();
        actionQueue = null;
        _instance = null;
    }
}
