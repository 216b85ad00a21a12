/*
 * Formats TimeSpans as zero-padded H:MM:SS text and runs a countdown held only as a fixed end
 * time. Each CountdownTimer query compares that end time with TaldavexSingleton.CurrentTime, so
 * the remaining time changes as that clock moves, with no update call.
 */
using System;

namespace DexterUtils
{
    public static class TimeSpanExtensionMethods
    {
        public static string GetTimeAsStringHMS(this TimeSpan time)
        {
            return GetTimeAsString(time, false);
        }

        /// <summary>
        /// Builds the text right to left by inserting at index 0, padding each field by checking
        /// the length so far: for 1h 2m 3s, 3 becomes 03, 2:03 becomes 02:03, and 1:02:03 becomes
        /// 01:02:03. With totalHMS each whole day adds 24 hours, so 1 day 2 hours shows 26;
        /// otherwise days are dropped.
        /// </summary>
        private static string GetTimeAsString(TimeSpan t, bool totalHMS)
        {
            System.Text.StringBuilder tText = new System.Text.StringBuilder();
            tText.Insert(0, t.Seconds);

            //force 0 format
            if (tText.Length == 1)
            {
                tText.Insert(0, '0');
            }

            tText.Insert(0, ':');
            tText.Insert(0, t.Minutes);

            //force 0 format
            if (tText.Length == 4)
            {
                tText.Insert(0, '0');
            }

            tText.Insert(0, ':');

            if (totalHMS)
            {
                tText.Insert(0, t.Hours + 24 * t.Days);
            }
            else
            {
                tText.Insert(0, t.Hours);
            }

            //force 0 format
            if (tText.Length == 7)
            {
                tText.Insert(0, '0');
            }

            return tText.ToString();
        }

        public static string GetTimeAsStringTotalHMS(this TimeSpan time)
        {
            return GetTimeAsString(time, true);
        }
    }

    public class CountdownTimer
    {
        System.DateTime EndTime = DateTime.MinValue;

        public CountdownTimer(float countdownTime)
        {
            EndTime = GetCurrentTime() + TimeSpan.FromSeconds(countdownTime);
        }

        public CountdownTimer(System.DateTime startTime, TimeSpan actionDuration)
        {
            // A MaxValue start gives an end that is never reached, and it skips the arithmetic
            // below, which would overflow.
            if (DateTime.MaxValue <= startTime)
            {
                EndTime = DateTime.MaxValue;
                return;
            }
            DateTime lCurrentTime = TaldavexSingleton.CurrentTime;

            // Clamps startTime between now minus actionDuration and now. With 10 minutes, a start
            // 3 minutes ago ends in 7 minutes, one 20 minutes ago ends now, and a future start
            // ends in 10.
            if (startTime > lCurrentTime)
            {
                startTime = lCurrentTime;
            }

            if (startTime < lCurrentTime - actionDuration)
            {
                startTime = lCurrentTime - actionDuration;
            }


            EndTime = startTime + actionDuration;
        }

        public static long GetTimestamp(System.DateTime value)
        {
            return value.Ticks;
        }

        public static System.DateTime GetDateTimeFromTimestamp(long ticks)
        {
            return new System.DateTime(ticks);
        }

        public bool IsTimerDone()
        {
            // Done only once the clock has passed EndTime, not when it is equal.
            return EndTime < GetCurrentTime();
        }

        public string GetTimerDisplayTime()
        {
            return (EndTime - GetCurrentTime()).GetTimeAsStringHMS();
        }

        public string GetTimerDisplayTimeTotalHours()
        {
            return (EndTime - GetCurrentTime()).GetTimeAsStringTotalHMS();
        }

        public TimeSpan GetTimerTimeSpan()
        {
            return EndTime - GetCurrentTime();
        }

        public static System.DateTime GetCurrentTime()
        {
			return TaldavexSingleton.CurrentTime;
        }
    }
}
