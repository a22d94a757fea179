/*
 * Base of every registered service. The registry runs the phase callbacks in order (Init,
 * OnDataLoaded, OnLogicLoaded, OnThreadStop) and Dispose when the service's scope is cleared. A
 * service runs each phase once unless it allows reinitialization, in which case a new game state
 * runs its phases again.
 */
using System;

public abstract class Singleton : IDisposable
{
	public virtual bool AllowReinitialization { get { return false; } }

	public virtual void Init()
	{
	}

	public virtual void OnDataLoaded()
	{
	}

	public virtual void OnLogicLoaded()
	{
	}

	public virtual void OnThreadStop()
	{
	}

	public virtual void Dispose()
	{
	}
}
