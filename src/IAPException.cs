/*
 * Exception type for purchase errors whose three constructors pass message and inner exception to
 * Exception.
 */
using System;
using System.Security.Permissions;


public class IAPException : Exception
{
    public IAPException()
    {
    }

    public IAPException(string message)
        : base(message)
    {
    }

    public IAPException(string message, Exception inner)
        : base(message, inner)
    {
    }
}
