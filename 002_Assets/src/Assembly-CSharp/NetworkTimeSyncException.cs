/*
 * Exception with message-only and message-plus-inner constructors, both passed to Exception.
 */
using System;

public class NetworkTimeSyncException : Exception
{
	public NetworkTimeSyncException(string message) : base(message)
	{
	}

	public NetworkTimeSyncException(string message, Exception innerException) : base(message, innerException)
	{
	}
}
