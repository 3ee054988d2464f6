/*
 * Tests SequenceThreadPool and TimerProcess. For the pool, items with the same sort key run one at
 * a time in queue order, even when one item throws, while another key goes ahead. For the timer, a
 * counting ITimerProcess records each run and the thread it ran on, and signals an AutoResetEvent.
 * This lets the tests check runs at an interval, stopping on endProcess, a restart from inside a
 * run, and runs only on request when the interval is negative.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using lib.util;
using Xunit;

namespace lib.tests
{
    public class ThreadingTests
    {
        [Fact]
        public void sameSortKeyRunsInOrderOneAtATimeBesideOtherKeys()
        {
            SequenceThreadPool l_pool = new SequenceThreadPool(4);
            ConcurrentQueue<string> l_log = new ConcurrentQueue<string>();
            int l_running = 0;
            int l_overlap = 0;
            ManualResetEvent l_release = new ManualResetEvent(false);
            // Five keyed items signal: A1, A2, A4, A5 and A6. A3 throws and never signals.
            CountdownEvent l_done = new CountdownEvent(5);
            WaitCallback l_keyed = delegate(object a_state)
            {
                // Counts keyed items running at the same time. Any second concurrent run is
                // recorded as an overlap. B1 does not use this delegate.
                if (Interlocked.Increment(ref l_running) > 1)
                {
                    Interlocked.Increment(ref l_overlap);
                }
                if ((string)a_state == "A1")
                {
                    // A1 holds key A until it is released, bounded by 5 s.
                    l_release.WaitOne(5000);
                }
                l_log.Enqueue((string)a_state);
                Interlocked.Decrement(ref l_running);
                l_done.Signal();
            };
            try
            {
                l_pool.QueueUserWorkItem(l_keyed, "A1", "A");
                l_pool.QueueUserWorkItem(l_keyed, "A2", "A");
                // The log below shows that this failure is skipped and does not stop A4 and A5.
                l_pool.QueueUserWorkItem(delegate(object a_state) { throw new Exception("fails"); }, "A3", "A");
                l_pool.QueueUserWorkItem(l_keyed, "A4", "A");
                l_pool.QueueUserWorkItem(l_keyed, "A5", "A");
                // another key runs while A1 holds key A
                CountdownEvent l_other = new CountdownEvent(1);
                l_pool.QueueUserWorkItem(delegate(object a_state) { l_log.Enqueue("B1"); l_other.Signal(); }, null, "B");
                // B1 finishes while A1 is still blocked, so it comes first in the log.
                Assert.True(l_other.Wait(5000));
                l_release.Set();
                // Queued after the release, yet still run after A5.
                l_pool.QueueUserWorkItem(l_keyed, "A6", "A");

                Assert.True(l_done.Wait(5000));
                Assert.Equal(new[] { "B1", "A1", "A2", "A4", "A5", "A6" }, l_log.ToArray());
                Assert.Equal(0, l_overlap);
                // Once all items have run, nothing is left queued for key A.
                Assert.Equal(0, l_pool.getSortKeyMessageQueueSize("A"));
            }
            finally
            {
                l_pool.Dispose();
            }
        }

        private class CountingProcess : ITimerProcess
        {
            public int interval;
            public int count;
            public AutoResetEvent ran = new AutoResetEvent(false);
            public TimerProcess restartOnFirstRun;
            public ConcurrentQueue<Thread> threads = new ConcurrentQueue<Thread>();

            public void run()
            {
                threads.Enqueue(Thread.CurrentThread);
                // On the first run only, the timer is ended and started again from inside its own
                // run, on the timer's thread.
                if (Interlocked.Increment(ref count) == 1 && restartOnFirstRun != null)
                {
                    restartOnFirstRun.endProcess();
                    restartOnFirstRun.start();
                }
                // Set after each run, so a waiter can count runs one by one.
                ran.Set();
            }

            public int getInterval()
            {
                return interval;
            }
        }

        [Fact]
        public void timerRunsAtItsIntervalUntilEnded()
        {
            CountingProcess l_func = new CountingProcess();
            l_func.interval = 20;
            TimerProcess l_timer = new TimerProcess(l_func);
            l_timer.start();
            Assert.True(l_timer.isStarted());
            Assert.True(l_func.ran.WaitOne(5000));
            Assert.True(l_func.ran.WaitOne(5000));

            // The timer reports stopped at once. The 100 ms pause lets any run already in progress
            // finish before the count is read. After that, the count must stay the same for 200
            // ms.
            l_timer.endProcess();
            Assert.False(l_timer.isStarted());
            Thread.Sleep(100);
            int l_count = l_func.count;
            Thread.Sleep(200);
            Assert.Equal(l_count, l_func.count);
        }

        [Fact]
        public void timerRestartedAfterEndRunsOnTheNewThreadAlone()
        {
            CountingProcess l_func = new CountingProcess();
            l_func.interval = 20;
            TimerProcess l_timer = new TimerProcess(l_func);
            l_func.restartOnFirstRun = l_timer;
            l_timer.start();
            // Waits for six runs, so at least five come after the restart.
            while (l_func.count < 6)
            {
                Assert.True(l_func.ran.WaitOne(5000));
            }
            l_timer.endProcess();

            Thread[] l_threads = l_func.threads.ToArray();
            // The first run's thread makes no later run: the restarted timer runs on a new thread
            // only.
            Assert.DoesNotContain(l_threads[0], l_threads.Skip(1));
        }

        [Fact]
        public void timerWithNegativeIntervalRunsOnlyWhenRequested()
        {
            CountingProcess l_func = new CountingProcess();
            l_func.interval = -1;
            TimerProcess l_timer = new TimerProcess(l_func);
            l_timer.start();
            try
            {
                // With a negative interval nothing runs on its own within 300 ms. Each requestRun
                // starts exactly one run.
                Assert.False(l_func.ran.WaitOne(300));
                l_timer.requestRun();
                Assert.True(l_func.ran.WaitOne(5000));
                Assert.Equal(1, l_func.count);
            }
            finally
            {
                l_timer.endProcess();
            }
        }
    }
}
