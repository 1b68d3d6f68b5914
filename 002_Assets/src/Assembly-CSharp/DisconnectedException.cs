/*
 * Empty exception type that adds no members to the base Exception.
 */
using System;

public class DisconnectedException : Exception
{
}
