/*
 * Immutable description of one collection request: the target IP address, the computer name and
 * the collector ids to run. All three are checked for null when the object is built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JetBrains.Annotations;

namespace Brarovo.Troubleshooter.Client.Helpers
{
	internal sealed class ComputerRequestInfo
	{
		public ComputerRequestInfo([NotNull] string ipAddress, [NotNull] string computerName, [NotNull] IEnumerable<String> collectorsId)
		{
			if (ipAddress == null)
				throw new ArgumentNullException("ipAddress");
			if (computerName == null)
				throw new ArgumentNullException("computerName");
			if (collectorsId == null)
				throw new ArgumentNullException("collectorsId");

			this.ipAddress = ipAddress;
			this.computerName = computerName;
			// The ids are copied into a list, so later changes to the source sequence, or
			// enumerating a lazy query again, cannot alter the request. CollectorsId exposes this
			// copy read-only.
			this.collectorsId = collectorsId.ToList().AsReadOnly();
		}

		public String IpAddress
		{
			get { return ipAddress; }
		}

		public String ComputerName
		{
			get { return computerName; }
		}

		public ReadOnlyCollection<string> CollectorsId
		{
			get { return collectorsId; }
		}

		private readonly String ipAddress;
		private readonly String computerName;
		private readonly ReadOnlyCollection<String> collectorsId;
	}
}
