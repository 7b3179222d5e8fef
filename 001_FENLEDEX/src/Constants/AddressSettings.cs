using System;

namespace FENLEDEX.Constants
{
    /// <summary>
    /// Addresses the app contacts (the printer, the web services). Each one is read from an
    /// environment variable; without it the address named in the code is used.
    /// </summary>
    public static class AddressSettings
    {
        public static string Get(string variableName, string defaultAddress)
        {
            var value = Environment.GetEnvironmentVariable(variableName);
            return string.IsNullOrEmpty(value) ? defaultAddress : value;
        }
    }
}
