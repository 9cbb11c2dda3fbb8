// Stands in for the managed store client's main object: its parts (Stats, Apps, Friends) and the callback pump.
using System;
using System.Collections.Generic;

namespace ManagedSteam
{
	public class Steam
	{
		private readonly Queue<Action> pendingCallbacks = new Queue<Action>();
		private readonly Stats stats;
		private readonly Apps apps = new Apps();
		private readonly Friends friends = new Friends();

		public Steam()
		{
			stats = new Stats(this);
		}

		public Stats Stats
		{
			get { return stats; }
		}

		public Apps Apps
		{
			get { return apps; }
		}

		public Friends Friends
		{
			get { return friends; }
		}

		/// <summary>Runs the callbacks of the calls made before this one (once per frame).</summary>
		public void Update()
		{
			Action[] callbacks;
			lock (pendingCallbacks)
			{
				callbacks = pendingCallbacks.ToArray();
				pendingCallbacks.Clear();
			}
			foreach (Action callback in callbacks)
			{
				callback();
			}
		}

		internal void PostCallback(Action callback)
		{
			lock (pendingCallbacks)
			{
				pendingCallbacks.Enqueue(callback);
			}
		}
	}
}
