/*
 * Keeps a process-wide stack of event handlers and runs them when the current application domain
 * unloads or the process exits. Registration and execution take the same lock. Handlers run in
 * reverse order of registration, because a stack enumerates from the most recent push.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;

namespace b
{
	internal class ModuleUninitializer : Stack
	{
		private static object @lock = new object();
		// Declare the singleton object.
		internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

		[SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)
		{
			bool l_bLockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				// l_bLockTaken tells the finally block whether the lock was actually acquired, so
				// the lock is never released without being held.
				Monitor.Enter(@lock, ref l_bLockTaken);
				// Prepares the handler ahead of time so it can run inside the constrained region
				// of the unload callback.
				RuntimeHelpers.PrepareDelegate(handler);
				Push(handler);
			}
			finally
			{
				if (l_bLockTaken)
					Monitor.Exit(@lock);
			}
		}

		/// Singleton class
		// Private so that it can not be called
		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			// The same handler serves both events, so whichever one fires runs every registered
			// handler.
			EventHandler handler = new EventHandler(SingletonDomainUnload);
			AppDomain.CurrentDomain.DomainUnload += handler;
			AppDomain.CurrentDomain.ProcessExit += handler;
		}

		// .NET Framework 2.0 will call this function on each termination of AppDomain
		[PrePrepareMethod]
		[SecurityCritical]
		private void SingletonDomainUnload(object source, EventArgs arguments)
		{
			bool l_bLockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(@lock, ref l_bLockTaken);
				IEnumerator handle_iterator = GetEnumerator();
				try
				{
					while (handle_iterator.MoveNext())
					{
						EventHandler handler = (EventHandler)handle_iterator.Current;
						handler(source, arguments);
					}
				}
				finally
				{
					IDisposable disposable = handle_iterator as IDisposable;
					if (disposable != null)
						disposable.Dispose();
				}
			}
			finally
			{
				if (l_bLockTaken)
					Monitor.Exit(@lock);
			}
		}
	}
}
