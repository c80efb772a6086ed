using System;

namespace Ixrero.Threading
{
    // an IAsyncResult that also carries the value it has produced
    public interface IAsyncResult<ReturnValue> : IAsyncResult
    {
        ReturnValue Result { get; }
    }

    // a job that a worker thread can start
    public interface IAsyncJob : IAsyncResult
    {
        void Start();
    }

    /// <summary>
    /// A startable job whose result can be read after completion, as AsyncJob&lt;ReturnValue&gt;
    /// implements it.
    /// </summary>
    public interface IAsyncJob<ReturnValue> : IAsyncJob, IAsyncResult<ReturnValue>
    {
    }
}
