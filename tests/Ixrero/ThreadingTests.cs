/*
 * Tests the lock-free queue and stack, the worker thread and the async job types. RecordingJob
 * appends its id to a shared list under a lock and returns ten times the id, so the list gives run
 * order and the result ties back to the job. The queue is filled from four threads, then drained
 * to check that each producer's items come out in the order that producer added them. The worker
 * test checks that fifty jobs run in submission order, that a finished job can't start again, and
 * that a throwing job still completes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ixrero.Threading;
using Xunit;

namespace Tests.Ixrero
{
    public class ThreadingTests
    {
        private class RecordingJob : AsyncJob<int>
        {
            private List<int> m_order;
            private int m_id;

            /// <summary>
            /// The id also goes to the base constructor, and it is read back later as AsyncState.
            /// </summary>
            public RecordingJob(List<int> order, int id) : base(id) { m_order = order; m_id = id; }

            protected override int DoWorkAndReturn()
            {
                // The lock keeps concurrent jobs from corrupting the list. With a null list this
                // line throws, and the failing-job check below relies on that.
                lock (m_order) m_order.Add(m_id);
                return m_id * 10;
            }
        }

        [Fact]
        public void LFQueueIsFirstInFirstOutAcrossProducers()
        {
            var queue = new LFQueue<int>();
            int item;
            Assert.True(queue.IsEmpty);
            Assert.False(queue.Dequeue(out item));

            // Producer p enqueues p*1000+i, so item/1000 recovers the producer and item%1000 its
            // sequence number; for example, 2999 is producer 2's last item.
            var producers = Enumerable.Range(0, 4).Select(p => new Thread(() =>
            {
                for (int i = 0; i < 1000; ++i) queue.Enqueue(p * 1000 + i);
            })).ToList();
            producers.ForEach(t => t.Start());
            producers.ForEach(t => t.Join());
            Assert.Equal(4000, queue.Count);

            Assert.True(queue.Peek(out item));
            var last = new int[4] { -1, -1, -1, -1 };
            while (queue.Dequeue(out item))
            {
                // Items from different producers may interleave, but within one producer the
                // sequence must rise strictly, starting above -1.
                Assert.True(item % 1000 > last[item / 1000]);
                last[item / 1000] = item % 1000;
            }
            // Each producer's last item, 999, was reached, so none of the 4000 went missing.
            Assert.Equal(new[] { 999, 999, 999, 999 }, last);
            queue.Enqueue(1);
            queue.Clear();
            Assert.True(queue.IsEmpty);
        }

        [Fact]
        public void LFStackIsLastInFirstOut()
        {
            var stack = new LFStack<string>();
            stack.Push("a");
            stack.Push("b");
            string top;
            Assert.True(stack.Peek(out top));
            Assert.Equal("b", top);
            Assert.True(stack.Pop(out top));
            Assert.Equal("b", top);
            Assert.True(stack.Pop(out top));
            Assert.Equal("a", top);
            Assert.False(stack.Pop(out top));
            stack.Push("c");
            stack.Clear();
            Assert.False(stack.Peek(out top));
        }

        [Fact]
        public void WorkerThreadRunsJobsInOrderAndJobsStartOnce()
        {
            var order = new List<int>();
            var worker = new WorkerThread(2);
            var jobs = Enumerable.Range(0, 50).Select(i => new RecordingJob(order, i)).ToList();
            jobs.ForEach(j => worker.AddJob(j));

            // Only the last job is waited on, for up to five seconds; the order check that follows
            // shows the earlier ones ran first.
            Assert.True(jobs.Last().AsyncWaitHandle.WaitOne(5000));
            Assert.Equal(Enumerable.Range(0, 50), order);
            // Job 49 returns 49 * 10 = 490.
            Assert.Equal(490, jobs.Last().Result);
            Assert.Equal(49, jobs.Last().AsyncState);
            Assert.False(jobs.Last().CompletedSynchronously);
            // A job the worker has already run throws if it is started again.
            Assert.Throws<System.Exception>(() => jobs[0].Start());

            // a job whose work throws (here, with no list to record in) still completes for those who wait on it
            var failing = new RecordingJob(null, 1);
            Assert.ThrowsAny<System.Exception>(() => failing.Start());
            // WaitOne(0) doesn't block, so the handle must already be set by the time Start threw.
            Assert.True(failing.AsyncWaitHandle.WaitOne(0));
            Assert.True(failing.IsCompleted);
        }

        [Fact]
        public void DummyAsyncJobsReportTheirFixedResult()
        {
            // The second and third arguments show up below as IsCompleted and
            // CompletedSynchronously.
            var sync = new DummyAsyncJob<string>("done", true, true, null);
            Assert.True(sync.IsCompleted && sync.CompletedSynchronously);
            Assert.Equal("done", sync.Result);

            var async = new DummyAsyncJob<string>("later", true, false, null);
            Assert.True(async.IsCompleted);
            Assert.False(async.CompletedSynchronously);

            var pending = new DummyAsyncJob<string>("pending", false, false, null);
            Assert.False(pending.IsCompleted);
            // A job not yet completed reports null instead of the value it was given.
            Assert.Null(pending.Result);
        }
    }
}
