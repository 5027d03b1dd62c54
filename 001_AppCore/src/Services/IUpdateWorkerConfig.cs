/*
 * Supplies the update interval and delay as TimeSpans, and initializes the last-update time.
 */
using System;

namespace App.Core.Services;

public interface IUpdateWorkerConfig
{
    TimeSpan IntervalTimeSpan();
    void InitLastUpdateDateTime();
    TimeSpan DelayTimeSpan();
}
