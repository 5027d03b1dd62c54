/*
 * Runs the update starter on a threaded timer, taking the first delay and the repeat interval from
 * the update config each time Start is called.
 */
using Common.Adapter;

namespace App.Core.Services;

public interface IUpdateWorker
{
	void Start();

	void Stop();
}

public class UpdateWorker : IUpdateWorker
{
	private readonly IThreadedTimerFactory _threadedTimerFactory;
	private readonly IUpdateStarter _updateStarter;
	private readonly IUpdateWorkerConfig _updateWorkerConfig;
	private IThreadedTimer _threadedTimer;

	public UpdateWorker(
		IThreadedTimerFactory threadedTimerFactory, 
		IUpdateWorkerConfig updateWorkerConfig,
		IUpdateStarter updateStarter)
	{
		_threadedTimerFactory = threadedTimerFactory;
		_updateStarter = updateStarter;
		_updateWorkerConfig = updateWorkerConfig;
	}

	public void Start()
	{
		var delayTime = _updateWorkerConfig.DelayTimeSpan();
		var intervalTime = _updateWorkerConfig.IntervalTimeSpan();
		// The delay is read at Start, so a recent update pushes the first run back by the rest of
		// the interval.
		_threadedTimer = _threadedTimerFactory.New(_updateStarter.ExecuteUpdate, delayTime, intervalTime);
	}

	public void Stop()
	{
		// Null-conditional, so calling Stop before any Start does nothing.
		_threadedTimer?.Dispose();
	}
}
