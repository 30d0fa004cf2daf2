/*
 * Tracks, under one lock, which computers are being pooled and which are already pooled. A caller
 * claims a computer with TryStartPooling and then reports PoolingSucceeded or PoolingFailed.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Brarovo.Troubleshooter.Client
{
	sealed internal class ServicesPoolInfo
	{
		private readonly Object gate = new Object();
		private readonly HashSet<String> poolingComputerNames = new HashSet<string>();
		private readonly HashSet<String> pooledComputerNames = new HashSet<string>();

		internal bool TryStartPooling( [NotNull] String computerName )
		{
			if( computerName == null ) throw new ArgumentNullException( "computerName" );
			lock ( gate )
			{
				if( pooledComputerNames.Contains( computerName ) ) return false;
				// Returns false if the name is already pooled or is pooling now, because
				// HashSet.Add rejects duplicates. So only one caller at a time can claim a
				// computer.
				return poolingComputerNames.Add( computerName );
			}
		}

		internal void PoolingSucceeded( [NotNull] String computerName )
		{
			if( computerName == null ) throw new ArgumentNullException( "computerName" );
			lock ( gate )
			{
				poolingComputerNames.Remove( computerName );
				pooledComputerNames.Add( computerName );
			}
		}

		internal void PoolingFailed( [NotNull] String computerName )
		{
			if( computerName == null ) throw new ArgumentNullException( "computerName" );
			lock ( gate )
			{
				poolingComputerNames.Remove( computerName );
			}
		}

		internal void ClearPooledComputers()
		{
			lock ( gate )
			{
				// Only the finished set is emptied; names still pooling stay claimed.
				pooledComputerNames.Clear();
			}
		}
	}



}
