using System;
using System.Threading;

namespace Ixrero.Threading
{
    // one background thread, pinned to the Xbox hardware thread it is given,
    // running the jobs handed to it one after another in the order given
    public class WorkerThread
    {
        private LFQueue<IAsyncJob> m_jobs = new LFQueue<IAsyncJob>();
        private AutoResetEvent m_jobAdded = new AutoResetEvent( false );
        private Thread m_thread;
        private int m_hardwareThread;

        public WorkerThread( int hardwareThread )
        {
            m_hardwareThread = hardwareThread;

            m_thread = new Thread( Run );
            // A background thread does not keep the process alive at exit.
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        public void AddJob( IAsyncJob job )
        {
            m_jobs.Enqueue( job );
            // Set comes after Enqueue, so a job added just after a drain ends leaves the event
            // signalled and WaitOne returns at once. Several Sets collapse into one, and the full
            // drain covers them all.
            m_jobAdded.Set();
        }

        private void Run()
        {
            // Affinity applies to the calling thread, so it is set here inside Run.
            Thread.CurrentThread.SetProcessorAffinity( m_hardwareThread );

            while( true )
            {
                IAsyncJob job;
                while( m_jobs.Dequeue( out job ) )
                {
                    // Jobs run one at a time on this thread. An exception escaping Start leaves
                    // Run.
                    job.Start();
                }

                m_jobAdded.WaitOne();
            }
        }
    }
}
