using Common.Adapter;

using System;

namespace App.Core.Services;

public interface IUpdateWorkerConfig
{
	TimeSpan DelayTimeSpan();

	TimeSpan IntervalTimeSpan();

	void InitLastUpdateDateTime();
}

/// <summary>
/// Provides timing for update checks. The last-update time is kept only in memory, so it resets
/// whenever the app restarts.
/// </summary>
public class UpdateWorkerConfig : IUpdateWorkerConfig
{
	private readonly IDateTimeFactory _dateTimeFactory;
	/// <summary>
	/// Update checks repeat every 8 hours.
	/// </summary>
	private readonly TimeSpan _interval = TimeSpan.FromHours(8);
	private DateTime? _lastUpdateDateTime;

	public UpdateWorkerConfig(IDateTimeFactory dateTimeFactory)
	{
		_dateTimeFactory = dateTimeFactory;
	}

	public TimeSpan IntervalTimeSpan()
	{
		return _interval;
	}

	public void InitLastUpdateDateTime()
	{
		_lastUpdateDateTime = _dateTimeFactory.Now.Instance;
	}

	public TimeSpan DelayTimeSpan()
	{
		// With no recorded update, the first check runs at once.
		if (!_lastUpdateDateTime.HasValue)
		{
			return TimeSpan.Zero;
		}

		TimeSpan timeSpanSinceLastUpdateDateTime = _dateTimeFactory.Now.Instance - _lastUpdateDateTime.Value;
		// Returns the time remaining until a full interval has passed since the last update, capped
		// to zero once it has passed. Example: 3 hours elapsed gives a 5 hour delay, and 9 hours gives zero.
		return timeSpanSinceLastUpdateDateTime > _interval ? TimeSpan.Zero : _interval - timeSpanSinceLastUpdateDateTime;
	}
}
