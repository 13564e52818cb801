/*
 * Yields retry delays as an IEnumerator of TimeSpan: first a fixed list of spans, then values
 * drawn from a generator, either a given number of times or without end when that count is
 * NeverStop or less. Reset rebuilds the inner enumerator from a stored factory, so the fixed spans
 * replay while the generated spans are drawn again. NeverRetry has no fixed spans and yields
 * infinite spans forever.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrera.DMSIntegration.DMSiStompMessaging
{
    public class RetrySchedule : IEnumerator<TimeSpan>
    {
        public static readonly RetrySchedule NeverRetry = new RetrySchedule(InfiniteTimeSpanGenerator, NeverStop);

        public const int NeverStop = -1;

        static Random rnd = new Random();

        public static RetrySchedule CreateStandardSchedule()
        {
            var retrySchedule = new[] {
                5, 10, 20, 40, 60, 80, 140, 200, 260, 380, 500, 620
            };

            var firstRetryTime = retrySchedule.First();
            // The first delay falls between 5 and 15 seconds, because RandomEnd(5, 10) is 5 +
            // max(10, min(30, 0.5)). Later ranges are at least 5 and at most 30 seconds wide: 40
            // gives 40 to 45, 200 gives 200 to 220 and 620 gives 620 to 650. These twelve values
            // are drawn once per schedule, and after them every delay is 10 to 20 minutes, without
            // end.
            var retries = Enumerable.Repeat(Random(firstRetryTime, RandomEnd(firstRetryTime, 10), TimeSpan.FromSeconds), 1)
            .Concat(
                retrySchedule.Skip(1)
                    .Select(second => Random(second, RandomEnd(second), TimeSpan.FromSeconds)))
            .ToArray();

            return new RetrySchedule(GetRandomGenerator(10, 20, TimeSpan.FromMinutes), NeverStop, retries);
        }

        static double RandomEnd(int second, int spanSeconds = 5)
        {
            return second + Math.Max(spanSeconds, Math.Min(30, second * 0.1));
        }

        public static TimeSpan Random(double from, double to, Func<double, TimeSpan> convert)
        {
            // Draws whole ten-thousandths, so the result has 0.0001 resolution and never reaches
            // the upper bound; for example, (5, 15) picks from 50000 to 149999.
            return convert(rnd.Next((int)(from * 10000), (int)(to * 10000)) / 10000.0);
        }

        public static Func<TimeSpan> GetRandomGenerator(double from, double to, Func<double, TimeSpan> convert)
        {
            return () => Random(from, to, convert);
        }

        Func<IEnumerator<TimeSpan>> _retrySpannerGenerator;
        IEnumerator<TimeSpan> _retrySpanner;

        static TimeSpan InfiniteTimeSpanGenerator() => System.Threading.Timeout.InfiniteTimeSpan;

        public RetrySchedule(Func<TimeSpan> finalRetrySpanGenerator, int finalRetryTimes, params TimeSpan[] retrySpans)
        {
            _retrySpannerGenerator = () => CreateEnumerator(finalRetrySpanGenerator ?? InfiniteTimeSpanGenerator, finalRetryTimes, retrySpans);
            Reset();
        }

        public TimeSpan Current
        {
            get
            {
                return _retrySpanner.Current;
            }
        }

        object System.Collections.IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        public bool MoveNext()
        {
            return _retrySpanner.MoveNext();
        }

        public void Reset()
        {
            _retrySpanner = _retrySpannerGenerator();
        }

        public void Dispose()
        {
        }

        IEnumerator<TimeSpan> CreateEnumerator(Func<TimeSpan> finalRetrySpanGenerator, int finalRetryTimes, TimeSpan[] retrySpans)
        {
            var finalRetries =
                finalRetryTimes <= NeverStop
                ? KeepRepeat(finalRetrySpanGenerator)
                : Enumerable.Repeat(finalRetrySpanGenerator, finalRetryTimes).Select(generator => generator());

            return (retrySpans ?? Enumerable.Empty<TimeSpan>()).Concat(finalRetries).GetEnumerator();
        }

        IEnumerable<TimeSpan> KeepRepeat(Func<TimeSpan> finalRetrySpanGenerator)
        {
            while (true)
            {
                yield return finalRetrySpanGenerator();
            }
        }
    }
}
