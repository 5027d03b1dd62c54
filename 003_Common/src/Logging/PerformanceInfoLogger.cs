/*
 * Times a delegate with a Stopwatch and logs the elapsed whole milliseconds at info level under
 * the given name. The void and value-returning overloads behave alike.
 */
using System;
using System.Diagnostics;

namespace Common.Logging
{
    public static class PerformanceInfoLogger
    {
        public static void MeasureAndLogExecutionTime(Action action, string functionName, ILogger logger)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            // The log line is written in finally, so an action that throws is still timed and
            // logged before its exception propagates.
            try
            {
                action();
            }
            finally
            {
                stopWatch.Stop();
                logger.Info($"-----------{functionName} executed in {stopWatch.ElapsedMilliseconds} milliseconds.----------");
            }
        }

        public static T MeasureAndLogExecutionTime<T>(Func<T> action, string functionName, ILogger logger)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            try
            {
                return action();
            }
            finally
            {
                stopWatch.Stop();
                logger.Info($"-----------{functionName} executed in {stopWatch.ElapsedMilliseconds} milliseconds.----------");
            }
        }
    }
}
