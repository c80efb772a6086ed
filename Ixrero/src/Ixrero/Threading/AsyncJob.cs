using System;
using System.Threading;


namespace Ixrero.Threading
{
    // there are a lof of different classes.. the hierarchie
    // is:
    // - AsyncJob : this is the base class for every worker thread job
    // - AsyncJob<ReturnValue>: with this class you can perform a job
    //                          with returning a value as result..
    // ( - DummyAsyncJob + DummyAsyncJob<ReturnValue> are like "AsyncJob",
    //   but does not do anything, just return a fixed value as result
    //   and it's actual state, unless it's already "Completed".. they
    //   can be used to just ignore parameter after a failed result )

    #region Non-Returning AsyncJob
    public abstract class AsyncJob : IAsyncJob
    {
        protected abstract void DoWork();

        /// <summary>
        /// Manual reset: once set it stays signalled, so waiters that arrive after completion do
        /// not block.
        /// </summary>
        private EventWaitHandle m_waitHandle = new ManualResetEvent( false );

        protected AsyncJob( object asyncState )
        {
            AsyncState = asyncState;

            IsCompleted = false;
            CompletedSynchronously = false;
        }

        // generally, a job can be performed asynchronous, but
        // in some cases, start needs to run synchronous - so that
        // we can do this call, so that "CompletedSynchron" is set
        protected void RunSynchronously()
        {
            // Set before Start so the flag is already true when completion is signalled.
            CompletedSynchronously = true;
            Start();
        }

        public object AsyncState { get; private set; }
        public System.Threading.WaitHandle AsyncWaitHandle { get { return m_waitHandle; } }
        public bool CompletedSynchronously { get; protected set; }
        public bool IsCompleted { get; private set; }

        public void Start()
        {
            if( !IsCompleted )
            {
                // DoWork runs on the calling thread. The finally marks completion and releases
                // waiters even when DoWork throws; the exception still reaches the caller.
                try
                {
                    // do the work
                    DoWork();
                }
                finally
                {
                    // no work after this..
                    IsCompleted = true;
                    m_waitHandle.Set();
                }
            }
            else
            {
                // A second call ends here, including one after a DoWork that threw.
                throw new Exception( "Start() can only be called once per FileJob" );
            }
        }
    }
    #endregion

    #region Returning AsyncJob
    public abstract class AsyncJob<ReturnValue> : AsyncJob, IAsyncJob<ReturnValue>
    {
        protected abstract ReturnValue DoWorkAndReturn();

        protected AsyncJob( object asyncState )
            : base( asyncState )
        {
        }

        /// <summary>
        /// Stays default(ReturnValue) until DoWorkAndReturn returns, and also when it throws.
        /// </summary>
        public ReturnValue Result { get; private set; }

        protected override void DoWork()
        {
            Result = DoWorkAndReturn();
        }
    }
    #endregion
}
