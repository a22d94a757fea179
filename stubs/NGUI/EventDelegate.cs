// Stand-in for NGUI's EventDelegate: a list entry holding one callback; Set replaces a list's
// entries with one callback, Add appends one (no duplicates), Execute runs a list in order.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback callback_;

	public EventDelegate(Callback callback)
	{
		callback_ = callback;
	}

	public bool Execute()
	{
		if (callback_ == null)
			return false;
		callback_();
		return true;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
			return null;
		list.Clear();
		var del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
			return null;
		foreach (var existing in list)
		{
			if (existing != null && Equals(existing.callback_, callback))
				return existing;
		}
		var del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	/// <summary>Runs every callback of the list; a callback may change the list meanwhile.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		foreach (var del in list.ToArray())
		{
			if (del != null)
				del.Execute();
		}
	}
}
