/*
 * A collection of services keyed by type. One instance may be stored under several keys; it keeps
 * one SingletonMetaData per distinct instance, in the order the instances were added, which is
 * the order the phases run in.
 */
using System;
using System.Collections.Generic;

namespace TelnoFen.Infrastructure.SingletonManagerCore
{
	public class Singletons
	{
		readonly string debugName_;
		readonly Dictionary<Type, Singleton> byType_ = new Dictionary<Type, Singleton>();
		readonly List<SingletonMetaData> entries_ = new List<SingletonMetaData>();

		public Singletons(string debugName)
		{
			debugName_ = debugName;
		}

		/// <summary>
		/// Distinct services in the order they were added.
		/// </summary>
		public IList<SingletonMetaData> Entries
		{
			get { return entries_; }
		}

		/// <summary>
		/// Returns the instance stored under the key: the new one, or the one already there when
		/// the key is taken.
		/// </summary>
		public Singleton Add(Type key, Singleton singleton)
		{
			Singleton existing;
			if (byType_.TryGetValue(key, out existing))
			{
				Log.Warning("{0}: {1} is already registered", debugName_, key.Name);
				return existing;
			}

			byType_.Add(key, singleton);
			var meta = new SingletonMetaData(singleton);
			if (!entries_.Contains(meta))
			{
				meta.Init();
				entries_.Add(meta);
			}
			return singleton;
		}

		public bool ContainsKey(Type key)
		{
			return byType_.ContainsKey(key);
		}

		public bool ContainsKey<T>()
		{
			return byType_.ContainsKey(typeof(T));
		}

		public bool TryGet<T>(out T singleton) where T : Singleton
		{
			Singleton s;
			byType_.TryGetValue(typeof(T), out s);
			singleton = s as T;
			return singleton != null;
		}

		/// <summary>
		/// Drops every key of the instance; the instance is not disposed.
		/// </summary>
		public void Remove(Singleton singleton)
		{
			var keys = new List<Type>();
			foreach (var pair in byType_)
			{
				if (pair.Value == singleton)
					keys.Add(pair.Key);
			}
			foreach (var key in keys)
				byType_.Remove(key);
			entries_.Remove(new SingletonMetaData(singleton));
		}

		/// <summary>
		/// Disposes every distinct instance, the last added first, and empties the collection.
		/// </summary>
		public void Clear()
		{
			for (int i = entries_.Count - 1; i >= 0; i--)
			{
				try
				{
					entries_[i].singleton.Dispose();
				}
				catch (Exception e)
				{
					Log.Exception(e);
				}
			}
			entries_.Clear();
			byType_.Clear();
		}
	}
}
