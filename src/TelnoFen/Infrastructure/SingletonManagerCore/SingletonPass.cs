/*
 * Runs one phase over a collection of services in the order they were added. A service that has
 * already run the phase is skipped unless it allows reinitialization. The pass walks a copy of the
 * list, because a phase may start another phase (Slowpoke) or add services.
 */
using System;

namespace TelnoFen.Infrastructure.SingletonManagerCore
{
	public static class SingletonPass
	{
		public static void Perfom(SingletonPhase phase, Singletons collection)
		{
			if (collection == null)
				return;

			SingletonMetaData[] entries = new SingletonMetaData[collection.Entries.Count];
			collection.Entries.CopyTo(entries, 0);
			foreach (var meta in entries)
			{
				bool performed;
				if (meta.performedPhases.TryGetValue(phase, out performed) && performed
					&& !meta.singleton.AllowReinitialization)
					continue;

				// Recorded before the call, so a nested pass does not run it twice.
				meta.performedPhases[phase] = true;
				try
				{
					switch (phase)
					{
						case SingletonPhase.Init:
							meta.singleton.Init();
							break;
						case SingletonPhase.DataLoaded:
							meta.singleton.OnDataLoaded();
							break;
						case SingletonPhase.LogicLoaded:
							meta.singleton.OnLogicLoaded();
							break;
						case SingletonPhase.ThreadStop:
							meta.singleton.OnThreadStop();
							break;
					}
				}
				catch (Exception e)
				{
					Log.Error("{0} failed in phase {1}", meta.debugName, phase);
					Log.Exception(e);
				}
			}
		}
	}
}
