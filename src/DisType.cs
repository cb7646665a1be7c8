/*
 * Two kinds of disconnection: Exception is 0 and Disconnect is 1.
 */
using System;

public enum DisType
{
	Exception,
	Disconnect
}
