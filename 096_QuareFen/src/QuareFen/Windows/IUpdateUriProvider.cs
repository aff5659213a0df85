/*
 * Builds the update URI for a named application.
 */
using System;

namespace QuareFen.Windows
{
    public interface IUpdateUriProvider
    {
        Uri GetUpdateUri(string applicationName);
    }
}
