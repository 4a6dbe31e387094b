/*
 * Abstract base exception with two empty subclasses, so callers can catch one license case alone
 * or both through the base.
 */
using System;

namespace QUADATO.Harness.Common.Exceptions
{
    public abstract class LicenseNotAvailableException : Exception
    {
    }

    public class HarnessLicenseNotAvailableException : LicenseNotAvailableException
    {
    }

    public class ApiLicenseNotAvailableException : LicenseNotAvailableException
    {
    }
}
