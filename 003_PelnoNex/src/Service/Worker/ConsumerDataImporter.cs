/*
 * Keeps one importer instance per number parsed from an mno string, creating and starting it the
 * first time that number is registered. It then forwards registration, unregistration and command
 * state for each pid to that instance. Numbers of 0 are ignored, and calls for unknown numbers do
 * nothing. Stop stops every instance.
 */
using System;
using System.Collections.Generic;

namespace PelnoNex.Service.Worker
{
	internal class ConsumerDataImporter
	{
		private Dictionary<UInt32, ConsumerDataImporter_Instance> instances = new Dictionary<UInt32, ConsumerDataImporter_Instance>();
		private bool Active = true;
		internal InstanzManager instanzManager;
		internal bool UnlockUploader { get; set; }
		public void Stop()
		{
			Active = false;
			foreach(var ds in instances) ds.Value.Stop();
		}

		internal int InstanceCount()
		{
			return instances.Count;
		}

		public void Start(InstanzManager instanzManager)
		{
			this.instanzManager = instanzManager;
		}

		/// <summary>
		/// The instance is created and started before the pid is added, so a newly seen number is
		/// registered with a running instance.
		/// </summary>
		public void RegisterInstance(string pid, string mno)
		{
			UInt32 number = Internal.TryGetNumber(mno);
			if (number > 0)
			{
				if (!instances.ContainsKey(number))
				{
					lock (instances)
					{
						instances[number] = new ConsumerDataImporter_Instance();
						instances[number].Start(number);
					}
				}
				instances[number].RegisterInstance(pid);
			}
		}

		public void CommandState(string pid, string mno, FenveNor.Tacho.NCommands.CommandState Data)
		{
			UInt32 number = Internal.TryGetNumber(mno);
			if (number > 0 && instances.ContainsKey(number)) instances[number].CommandState(pid, Data);
		}

		public void UnregisterInstance(string pid, string mno)
		{
			UInt32 number = Internal.TryGetNumber(mno);
			if (number > 0 && instances.ContainsKey(number)) instances[number].UnregisterInstance(pid);
		}
	}
}
