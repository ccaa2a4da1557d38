/*
 * Keeps a single ushort level and moves it three ways: set directly by updateAnalog, stepped one
 * unit at a time while Raise or Lower is held, or ramped to a target by Ramp. Every change goes
 * through applyValue under padlock, which bumps publishedVersion. notifySubscribers, called
 * outside the lock, raises onAnalog until appliedVersion catches up. cancelRamp stops timers and
 * increments timerToken, and each timer callback compares the token it captured, so a callback
 * left over after Stop or a new ramp does nothing. Only one thread delivers at a time, so rapid
 * changes can fold into one event carrying the latest value.
 */
using System;
namespace SOLNOTEC.Support
{
    public class SOLNOTECAnalog : IDisposable
    {
        public event SOLNOTECAnalogChanged onAnalog;
        public Action<string, Exception> onException;

        /// <summary>
        /// One percent on this scale is 658, so 99 percent is 99 × 658 = 65142, while 100 percent
        /// is the full 65535.
        /// </summary>
        public const ushort Crestron0Percent = 0;
        public const ushort Crestron1Percent = 658;
        public const ushort Crestron99Percent = 65142;
        public const ushort Crestron100Percent = 65535;

        private ushort analogMin;
        private ushort analogMax;
        private ushort timerIncrement;
        private ushort timerStart;
        private ushort analogValue;
        private System.Timers.Timer timer;
        private int timerToken;
        /// <summary>
        /// publishedVersion counts changes and appliedVersion the last one delivered; they differ
        /// while a notification is owed. notifying is 1 while some thread is delivering.
        /// </summary>
        private int publishedVersion;
        private int appliedVersion;
        private int notifying;
        private readonly object padlock = new object();

        public SOLNOTECAnalog()
        {
            // Defaults: the level runs 0 to 100, the first repeat comes after 250 ms, then one
            // step every 100 ms while held.
            Min = 0;
            Max = 100;
            incrementTimer = 100;
            startTimer = 250;
        }

        public override string ToString()
        {
            return string.Format(str.ge(-111022723), base.ToString(), uShortValue);
        }

        public ushort Min
        {
            get { return analogMin; }
            set { analogMin = value; }
        }

        public ushort Max
        {
            get { return analogMax; }
            set { analogMax = value; }
        }

        public ushort incrementTimer
        {
            get { return timerIncrement; }
            set { timerIncrement = value; }
        }

        public ushort startTimer
        {
            get { return timerStart; }
            set { timerStart = value; }
        }

        public ushort uShortValue
        {
            get { lock (padlock) { return analogValue; } }
            set { lock (padlock) { analogValue = value; } }
        }

        /// <summary>
        /// Press starts stepping up; release stops any stepping or ramp.
        /// </summary>
        public void Raise(bool press)
        {
            if (press)
                Step(true);
            else
                Stop();
        }

        public void Lower(bool press)
        {
            if (press)
                Step(false);
            else
                Stop();
        }

        /// <summary>
        /// Does not cancel a running ramp or hold; their next tick continues from this value.
        /// </summary>
        public void updateAnalog(ushort analog)
        {
            lock (padlock)
                applyValue(analog);

            notifySubscribers();
        }

        public void Stop()
        {
            lock (padlock)
                cancelRamp();
        }

        public void Dispose()
        {
            // Only stops the timers; onAnalog subscribers stay attached.
            Stop();
        }

        public void Ramp(ushort target)
        {
            bool immediate = false;

            lock (padlock)
            {
                // A new ramp replaces any running ramp or hold.
                cancelRamp();

                double interval;
                ushort from = analogValue;
                // An equal target still counts as a change and is notified once, after the lock is
                // released.
                if (target == from)
                {
                    applyValue(target);
                    immediate = true;
                }
                else
                {
                    // Spreads the move over about 2 seconds, with ticks no faster than 150 ms.
                    // Example: 0 to 10 gives 200 ms per 1-unit tick over 10 ticks. Example: 0 to
                    // 40 gives 50 ms, so step = round(150 / 50) + 1 = 4 at 150 ms, which is 10
                    // ticks or 1.5 s.
                    interval = 2000d / Math.Abs(target - from);
                    int step = 1;

                    if (interval < 150)
                    {
                        step = (int)Math.Round(150 / interval) + 1;
                        interval = 150;
                    }

                    bool raising = target > from;
                    // Captured so that a tick arriving after cancelRamp has incremented timerToken
                    // returns without touching the value.
                    int token = timerToken;

                    timer = new System.Timers.Timer(interval) { AutoReset = true };
                    timer.Elapsed += (sender, args) =>
                    {
                        lock (padlock)
                        {
                            if (token != timerToken || timer == null)
                                return;

                            ushort next;
                            if (raising)
                            {
                                // The last tick lands exactly on the target instead of
                                // overshooting: raising by 4 from 38 toward 40 gives 40, not 42.
                                // The difference is computed as int, so a level already past the
                                // target also snaps to it.
                                next = target - analogValue < step
                                    ? target
                                    : (ushort)(analogValue + step);
                            }
                            else
                            {
                                next = analogValue - target < step
                                    ? target
                                    : (ushort)(analogValue - step);
                            }

                            applyValue(next);

                            // Reaching the target disposes the timer and ends the ramp.
                            if (next == target)
                                cancelRamp();
                        }

                        // Runs after padlock is released, so onAnalog handlers execute without the
                        // lock held.
                        notifySubscribers();
                    };

                    timer.Start();
                }
            }

            if (immediate)
                notifySubscribers();
        }

        public static ushort ToCrestron(int percentage)
        {
            // Clamps to 0 and 65535 and otherwise multiplies by 658; for example, 50 gives 32900.
            if (percentage <= 0) return Crestron0Percent;
            if (percentage >= 100) return Crestron100Percent;
            return (ushort)(percentage * Crestron1Percent);
        }

        public static ushort FromCrestron(ushort value)
        {
            // Adding 0.5 before truncation rounds to the nearest percent: 32900 / 658 = 50.0 gives
            // 50, and 1000 / 658 ≈ 1.52 gives 2.
            if (value == Crestron100Percent) return 100;
            return (ushort)((value / (float)Crestron1Percent) + 0.5f);
        }

        public static short Scale(short value, short inLow, short inHigh, short outLow, short outHigh)
        {
            // Equal input bounds would make the divisor zero, so the low output bound is returned
            // instead.
            if (inHigh == inLow)
                return outLow;

            // Linear map, truncated toward zero: Scale(5, 0, 10, 0, 100) gives 50 and Scale(1, 0,
            // 3, 0, 100) gives 33.
            return (short)((((float)(value - inLow) / (inHigh - inLow)) * (outHigh - outLow)) + outLow);
        }

        public ushort IncrementCrestron(ushort value)
        {
            // Bounded by this instance's Max and Min, not by the scale constants; with Max 100, an
            // input of 100 stays 100.
            if (value < Max)
                value++;

            return value;
        }

        public ushort DecrementCrestron(ushort value)
        {
            if (value > Min)
                value--;

            return value;
        }

        private void Step(bool up)
        {
            lock (padlock)
            {
                cancelRamp();

                // The first step happens at once. Only if it did not reach the limit does a
                // one-shot timer of startTimer ms start; that timer steps again and then switches
                // to a repeating timer of incrementTimer ms. Intervals are at least 1 ms because a
                // Timer rejects zero.
                if (advance(up))
                {
                    int start = timerToken;
                    timer = new System.Timers.Timer(Math.Max((int)startTimer, 1)) { AutoReset = false };
                    timer.Elapsed += (sender, args) =>
                    {
                        lock (padlock)
                        {
                            if (start != timerToken || timer == null)
                                return;

                            advance(up);
                        }

                        notifySubscribers();

                        lock (padlock)
                        {
                            // Checked again because notifySubscribers ran without the lock, and a
                            // Stop or new hold in that gap must win over starting the repeat
                            // timer.
                            if (start != timerToken || timer == null)
                                return;

                            cancelRamp();

                            // cancelRamp has just incremented timerToken, so the repeat timer
                            // captures the new value.
                            int repeat = timerToken;
                            timer = new System.Timers.Timer(Math.Max((int)timerIncrement, 1)) { AutoReset = true };
                            timer.Elapsed += (s, a) =>
                            {
                                lock (padlock)
                                {
                                    if (repeat != timerToken || timer == null)
                                        return;

                                    // Repeats stop once advance reports the limit was reached, for
                                    // example at Max while raising.
                                    if (!advance(up))
                                        cancelRamp();
                                }

                                notifySubscribers();
                            };

                            timer.Start();
                        }
                    };

                    timer.Start();
                }
            }

            notifySubscribers();
        }

        private bool advance(bool up)
        {
            // Moves one unit, clamped to Min and Max, and returns whether another step in that
            // direction has room. A value already past a bound is pulled back to it.
            ushort current = analogValue;
            ushort next;
            if (up)
                next = current < analogMax ? (ushort)(current + 1) : analogMax;
            else
                next = current > analogMin ? (ushort)(current - 1) : analogMin;

            applyValue(next);
            return up ? next < analogMax : next > analogMin;
        }

        private void applyValue(ushort value)
        {
            // Callers hold padlock. Every write bumps the version, even one equal to the current
            // value, and so triggers a notification.
            analogValue = value;
            publishedVersion++;
        }

        private void cancelRamp()
        {
            // Incremented even when no timer exists, so any callback still holding the old token
            // is ignored.
            timerToken++;
            if (timer == null)
                return;

            timer.Stop();
            timer.Dispose();
            timer = null;
        }

        private void notifySubscribers()
        {
            while (true)
            {
                // Only the thread that turns notifying from 0 to 1 delivers; others return at once
                // and leave their change to the delivering thread.
                if (System.Threading.Interlocked.CompareExchange(ref notifying, 1, 0) != 0)
                    return;

                try
                {
                    while (true)
                    {
                        ushort value;
                        lock (padlock)
                        {
                            if (publishedVersion == appliedVersion)
                                break;

                            appliedVersion = publishedVersion;
                            // Value and version are taken together under the lock, then the
                            // handler runs outside it. Changes made meanwhile make the versions
                            // differ again, so the loop repeats.
                            value = analogValue;
                        }

                        try
                        {
                            onAnalog?.Invoke(value);
                        }
                        catch (Exception e)
                        {
                            // A throwing handler is reported and delivery continues.
                            onException?.Invoke(str.ge(-111022739), e);
                        }
                    }
                }
                finally
                {
                    System.Threading.Volatile.Write(ref notifying, 0);
                }

                // A change published after the inner loop saw equal versions, but before notifying
                // was cleared, found the gate busy and returned; this check makes the current
                // thread deliver it.
                lock (padlock)
                {
                    if (publishedVersion == appliedVersion)
                        return;
                }
            }
        }
    }
}
