using System.Collections.Generic;

namespace FENLEDEX.Library.CloudLinkService
{
    /// <summary>
    /// GET services: the cloud services and the terms of use.
    /// </summary>
    public class ServicesResponse
    {
        public List<ServiceInfo> Services { get; set; }

        public TermsInfo Terms { get; set; }
    }

    public class ServiceInfo
    {
        /// <summary>service id</summary>
        public string SID { get; set; }

        public string Name { get; set; }

        /// <summary>URL of the small icon (icon_s.png)</summary>
        public string Icon { get; set; }
    }

    public class TermsInfo
    {
        public string TermsVersion { get; set; }

        /// <summary>URL of the terms of use</summary>
        public string Eula { get; set; }

        /// <summary>URL of the privacy policy</summary>
        public string PrivacyPolicy { get; set; }
    }

    /// <summary>
    /// GET files of a directory of a service.
    /// </summary>
    public class FileListResponse
    {
        public List<Child> Children { get; set; }
    }

    /// <summary>
    /// A file or a directory (MimeType "text/directory").
    /// </summary>
    public class Child
    {
        public string EntryID { get; set; }

        public string Name { get; set; }

        public string MimeType { get; set; }

        public string DateTime { get; set; }

        /// <summary>URLs of the thumbnails</summary>
        public string[] Thumbnail { get; set; }
    }

    /// <summary>
    /// GET download URL of a file, login / logout page URL.
    /// </summary>
    public class FileResponse
    {
        public string Url { get; set; }
    }

    internal class ClientResponse
    {
        public string ClientId { get; set; }

        public string ClientSecret { get; set; }
    }

    internal class TokenResponse
    {
        public string AccessToken { get; set; }

        public string TokenType { get; set; }

        public int ExpiresIn { get; set; }
    }

    internal class UserResponse
    {
        public string UserId { get; set; }
    }
}
