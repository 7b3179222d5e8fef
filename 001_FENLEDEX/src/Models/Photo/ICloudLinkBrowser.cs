/*
 * Declares two asynchronous operations: opening a given URI, and closing again.
 */
using System;
using System.Threading.Tasks;

namespace FENLEDEX.Models.Photo
{
    public interface ICloudLinkBrowser
    {
        Task OpenAsync(System.Uri uri);
        Task CloseAsync();
    }
}
