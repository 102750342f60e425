using System;
using System.Collections.Generic;
using System.Threading;

namespace Fields
{
    /// <summary>
    /// A background thread that runs the Update of the particles queued on it, once per Go.
    /// </summary>
    class ThreadWorker
    {
        public Queue<ParticleParent> workQueue = new Queue<ParticleParent>();
        /// <summary>
        /// Starts signalled: ParticleEngine waits on it before the first Go.
        /// </summary>
        public ManualResetEvent finished = new ManualResetEvent(true);
        // Auto-reset, so a Go issued before the thread first waits is not lost.
        AutoResetEvent start = new AutoResetEvent(false);
        volatile bool dying;

        public ThreadWorker(int core)
        {
            // core numbers the worker's own hardware thread on the Xbox 360, away from the main
            // thread's; on a PC the system spreads the workers over the cores itself.
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Go()
        {
            start.Set();
        }

        public void Die()
        {
            dying = true;
            start.Set();
        }

        void Run()
        {
            while (true)
            {
                start.WaitOne();
                if (dying)
                {
                    finished.Set();
                    return;
                }
                while (workQueue.Count > 0)
                {
                    ParticleParent pp = workQueue.Dequeue();
                    try
                    {
                        pp.Update();
                    }
                    catch (Exception e)
                    {
                        // A throw must not leave the main thread waiting on finished forever.
                        Console.Error.WriteLine(e);
                    }
                }
                finished.Set();
            }
        }
    }
}
