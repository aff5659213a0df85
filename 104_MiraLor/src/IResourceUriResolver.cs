/*
 * Contract that turns a resource name and extension into a Uri.
 */
namespace MiraLor
{
    using System;

    public interface IResourceUriResolver
    {
        Uri Resolve(string resourceName, string resourceExtension);
    }
}
