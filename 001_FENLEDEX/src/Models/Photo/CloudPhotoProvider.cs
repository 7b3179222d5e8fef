/*
 * Wraps the CloudLink service singleton so the app can list cloud storage services, page through
 * their albums and photos, download full images into a local cache, and fetch login or logout URLs
 * and user IDs. Each call that goes to the network first resolves the CloudLink hosts by DNS and
 * obtains an access token through Authenticate when none is held. Most service requests then retry
 * once after re-authenticating if the service reports an access token error. The service list and
 * its icons are cached as a JSON file and PNG files in one directory. The terms version read from
 * that list is kept in a field that the terms members use afterwards, and the public methods that
 * reach the network all take the same lock.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Globalization;
using System.Net;
using Xamarin.Essentials;
using Xamarin.Forms;
using FENLEDEX.Library;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.CloudLinkService;
using FENLEDEX.Models.AppInfo;
using FENLEDEX.Models.FileAccess;
using FENLEDEX.Resources.Localize;
using FENLEDEX.iOS.Models.Photo;
using CLStatus = FENLEDEX.Library.CloudLinkService.CloudLinkService.CLStatus;

namespace FENLEDEX.Models.Photo
{
    #region ICloudPhoto (Multi-platform code part: Business logic for cloud photography)

    /// <summary>
    /// CloudLink support class
    /// </summary>
    public class CloudPhotoProvider
    {
        #region String constants for CloudLink

        /// <summary> Get CloudLink Service Response File Name </summary>
        private const string ServiceJsonFileName = @"SupportServices.json";

        /// <summary> Application ID for CloudLink Android </summary>
        private const string ApplicationIdAndroid = @"YOUR_ANDROID_APP_ID";

        /// <summary> Application ID for CloudLink iOS </summary>
        private const string ApplicationIdiOS = @"YOUR_IOS_APP_ID";

        #endregion

        #region Member variables

        //< Exclusive object >
        private object _thisLock = new object();

        // <Terms version>
        private string _termsVersion = string.Empty;

        #endregion

        #region Terms related properties

        /// <summary>
        /// Whether a Terms update is needed
        /// </summary>
        public bool NeedsTermsUpdate => CloudLinkTerm.NeedsTermsUpdate(_termsVersion);

        /// <summary>
        /// Consent to use with the new Terms (Update saved Terms version)
        /// </summary>
        public void TermsAgreed()
        {
            // Stores whatever _termsVersion currently holds, so EnumCloudServices or
            // EnumCloudServicesFromLocal must have run first to load the version from the service
            // list.
            CloudLinkTerm.Agreed(_termsVersion);
        }

        #endregion

        #region Acquisition of cloud service

        /// <summary>
        /// Enumerates cloud storage that can be managed by PhotoLocation.
        /// </summary>
        /// <returns>
        /// Enumerate cloud storage information.
        /// In case of no cloud storage available, an instance of empty is returned.
        /// </returns>
        public IEnumerable<PhotoLocation> EnumCloudLocations()
        {
            // Always yields exactly one entry: a generic web-service choice with empty Id and
            // AlbumId, not tied to any service ID from the service list.
            var cloudLocations = new ObservableCollection<PhotoLocation>();

            var location = new PhotoLocation
                              {
                                  Id = string.Empty,
                                  AlbumId = string.Empty,
                                  DisplayTitle = LocalizeStrings.gl_PhotoLocation_Use_WebService,
                                  IconSource = "",
                                  IsLocal = false
                              };
            cloudLocations.Add(location);

            return cloudLocations;
        }

        /// <summary>
        /// Cloud storage to search.
        /// </summary>
        public static List<string> DisplayCloudList = new List<string>()
        {
            @"0009",
            @"000n",
            @"000x"
        };

        /// <summary>
        /// Enumerates cloud storage that can be managed by PhotoLocation (from local). ---(*1)
        /// *1: Also supports offline use of the cloud.
        /// </summary>
        /// <returns>
        /// Enumerate cloud storage information.
        /// In case of no cloud storage available, an instance of empty is returned.
        /// </returns>
        public IEnumerable<PhotoLocation> EnumCloudServicesFromLocal()
        {
            // Reads only the cached service list written by EnumCloudServices and makes no network
            // request, so it works offline once that file exists.
            var cloudLocations = new ObservableCollection<PhotoLocation>();

            try
            {
                string directoryPath = PathEx.GetDirectoryPath(DirectoryKey.CloudLinkServices);
                string filePath = Path.Combine(directoryPath, ServiceJsonFileName);
                // With no cached file, the empty collection is returned and _termsVersion is left
                // unchanged.
                if (FileEx.Exists(filePath))
                {
                    var response = JSonUtils.DeserializeFromFile<ServicesResponse>(filePath);
                    // A null response or a null Services list makes this foreach throw a
                    // NullReferenceException, which the catch below logs, returning the empty
                    // collection.
                    foreach (var service in response?.Services)
                    {
                        // Only services whose SID appears in DisplayCloudList become locations;
                        // other services in the file are skipped.
                        if (DisplayCloudList.Contains(service?.SID))
                        {
                            // The icon path is rebuilt from the SID with the same naming
                            // EnumCloudServices used when downloading it, e.g. SID 000n gives
                            // 000n_icon_lb.png in the services directory; the file itself is not
                            // checked here.
                            var location = new PhotoLocation
                                                {
                                                    Id = service?.SID,
                                                    AlbumId = string.Empty,
                                                    DisplayTitle = service?.Name,
                                                    IconSource = Path.Combine(directoryPath, service?.SID + "_icon_lb.png"),
                                                    IsLocal = false
                                                };
                            cloudLocations?.Add(location);
                        }
                    }
                    // Restores the terms version from the cache so NeedsTermsUpdate and
                    // TermsAgreed work without a fresh request; it becomes null if the cached
                    // response has no Terms.
                    _termsVersion = response?.Terms?.TermsVersion;
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed; any locations added before the failure are
                // still returned.
                DebugLog.Error(this, e);
            }

            return cloudLocations;
        }

        /// <summary>
        /// Enumerates cloud storage that can be managed by PhotoLocation. ---(*1)
        /// *1: It does not support offline use of the cloud. Must be connected.
        /// </summary>
        /// <param name="cancelToken">Notification of cancellation of the acquisition process</param>
        /// <returns>
        /// Enumerate cloud storage information.
        /// In case of no cloud storage available, an instance of empty is returned.
        /// </returns>
        public IEnumerable<PhotoLocation> EnumCloudServices(CancellationToken? cancelToken = null)
        {
            // Serializes enumeration with the other networked members, so the CloudLinkService
            // singleton and the cache directory are not used by two of them at once.
            lock (_thisLock)
            {
                var cloudLocations = new ObservableCollection<PhotoLocation>();

                try
                {
                    // Obtain from PhotoLocation cloud storage information for Photo selection screen
                    cloudLocations = (ObservableCollection<PhotoLocation>)EnumCloudServicesFromLocal();
                    if (cloudLocations.Any())
                    {
                        return cloudLocations;
                    }

                    // Filled by GetServiceInfoList through ref; if it is still null after the call
                    // and the optional retry, that is the failure signal checked further down.
                    ServicesResponse response = null;

                    // To use CloudLink, check the connection
                    CheckCloudLinkConnection();

                    // Get Access Token
                    if (!CloudLinkService.Instance.HasAccessToken && Authenticate() != CLStatus.OK)
                    {
                        // Authenticate runs only when no token is held; a non-OK status aborts the
                        // whole enumeration.
                        throw new InvalidOperationException("Get AccessToken Failed.");
                    }

                    // Cancellation support
                    cancelToken?.ThrowIfCancellationRequested();

                    // Pull with 1 + EnumCloudLocations
                    var result = CloudLinkService.Instance.GetServiceInfoList(ref response);
                    // One re-authentication and one retry follow an access token error. The
                    // retry's status is not inspected; only whether response got filled matters.
                    if (result == CLStatus.AccessTokenError)
                    {
                        var status = Authenticate();
                        if (status == CLStatus.OK)
                        {
                            // Retry
                            CloudLinkService.Instance.GetServiceInfoList(ref response);
                        }
                    }

                    // Cancellation support
                    cancelToken?.ThrowIfCancellationRequested();

                    // Response error
                    if (response == null)
                    {
                        // Reached when neither request filled the response, whether the first call
                        // failed with another status or re-authentication or the retry failed.
                        throw new InvalidOperationException("Get Response Failed.");
                    }

                    // Save Json
                    var directoryPath = PathEx.GetDirectoryPath(DirectoryKey.CloudLinkServices);
                    // Creates the cache directory on first use so the JSON file and the icons can
                    // be written into it.
                    if (!FileEx.Exists(directoryPath))
                    {
                        FileEx.CreateDirectory(directoryPath);
                    }
                    var filePath = Path.Combine(directoryPath, ServiceJsonFileName);
                    // The whole response is saved before any icon is downloaded, and this file is
                    // what EnumCloudServicesFromLocal reads on later calls.
                    JSonUtils.SerializeToFile(filePath, response);

                    // Create PhotoLocation (cloud storage) ---(*1)
                    // - Since only the information you receive in response is acquired, access to the cloud does not occur in this process.
                    // - I only want Cloudlink account logged in when displaying the PhotoLocation dropdown list.
                    foreach (var service in response?.Services)
                    {
                        // Cancellation support
                        cancelToken?.ThrowIfCancellationRequested();

                        // Display only registered icons
                        // - Except for alubamsu (not all albums are permanent)
                        //   "0009"  Flickr
                        //   "000n"  Google Photo
                        //   "000x"  Box photo 
                        if (DisplayCloudList.Contains(service?.SID))
                        {
                            // Derives the larger icon URL from the small one by swapping the file
                            // suffix, e.g. a URL ending in icon_s.png becomes one ending in
                            // icon_lb.png; a null Icon gives a null URL.
                            var iconSource = service.Icon?.Replace("icon_s.png", "icon_lb.png");
                            var localPath = Path.Combine(directoryPath, service.SID + "_icon_lb.png");

                            // Icon download
                            if (CloudLinkService.Instance.DownloadFile(iconSource, localPath) != CLStatus.OK)
                            {
                                // One failed icon aborts the enumeration; the catch logs and
                                // rethrows, so the caller gets no partial list.
                                throw new InvalidOperationException("DownloadIcon Failed.");
                            }

                            var location = new PhotoLocation
                            {
                                Id = service?.SID,
                                AlbumId = string.Empty,
                                DisplayTitle = service?.Name,
                                IconSource = localPath,
                                IsLocal = false
                            };
                            // cloudLocations is the empty collection returned by the local read,
                            // now filled from the fresh response.
                            cloudLocations?.Add(location);
                        }
                    }

                    // Save Terms version
                    _termsVersion = response?.Terms?.TermsVersion;

                    // If the Terms version needs an update, save the link of Terms to the file
                    if (CloudLinkTerm.NeedsTermsUpdate(_termsVersion))
                    {
                        // Terms links are written only when CloudLinkTerm reports that the
                        // received version needs an update.
                        CloudLinkTerm.SaveTermsToFile(response?.Terms?.Eula, response?.Terms?.PrivacyPolicy);
                    }
                }
                catch (Exception e)
                {
                    DebugLog.Error(this, e);
                    // Unlike the local read, failures here reach the caller after logging,
                    // including the OperationCanceledException from the cancellation checks.
                    throw;
                }

                return cloudLocations;
            }

        }

        /// <summary>
        /// Delete all files
        /// </summary>
        public static void ClearServiceInfo()
        {
            try
            {
                // Deletes the cached service JSON and icons together, which sends the next
                // EnumCloudServices call back to the network.
                var directoryPath = PathEx.GetDirectoryPath(DirectoryKey.CloudLinkServices);
                if (FileEx.Exists(directoryPath))
                {
                    FileEx.DeleteDirectory(directoryPath, true);
                }
            }
            catch (Exception e)
            {
                // The method is static, so no instance is passed to the log; errors are logged and
                // not rethrown.
                DebugLog.Error(null, e);
            }
        }

        #endregion

        #region Cloud file acquisition

        /// <summary>
        /// Max cloud photo query item count per page
        /// </summary>
        public const int ItemCountPerPage = 300;

        /// <summary>
        /// Query how much cloud photos can be placed in PhotoLocations.
        /// </summary>
        /// <param name="serviceId">Login service ID</param>
        /// <param name="directoryId">Album ID</param>
        /// <param name="cancelToken">Notification of query cancellation</param>
        /// <returns>cloud photo photo</returns>
        public (IEnumerable<ICloudPhoto> rows, bool hasReachedEnd) Query(
            string serviceId,
            string directoryId,
            int page,
            CancellationToken cancelToken)
        {
            lock (_thisLock)
            {
                if (string.IsNullOrEmpty(serviceId))
                {
                    throw new ArgumentNullException(nameof(serviceId));
                }

                if (directoryId == null)
                {
                    throw new ArgumentNullException(nameof(directoryId));
                }

                // Pages are numbered from 1.
                if (page < 1)
                {
                    throw new ArgumentNullException(nameof(page));
                }

                List<ICloudPhoto> cloudPhotos = null;

                // childrenAll stays null unless a GetFileList call returns OK, and children stays
                // null unless that OK response carries a Children list. These two nulls tell an
                // empty page apart from a failed request below.
                List<Child> childrenAll = null;
                List<Child> children = null;
                FileListResponse response = null;

                bool hasReachedEnd = false;

                try
                {
                    CLStatus result = CLStatus.Error;

                    // To use CloudLink, check the connection
                    CheckCloudLinkConnection();

                    // Get Access Token
                    if (!CloudLinkService.Instance.HasAccessToken)
                    {
                        result = Authenticate();
                        if (result != CLStatus.OK)
                        {
                            throw new InvalidOperationException("Get AccessToken Failed.");
                        }
                    }

                    // Cancellation support
                    cancelToken.ThrowIfCancellationRequested();

                    // Pull with 1 + EnumCloudLocations
                    result = CloudLinkService.Instance.GetFileList(serviceId, ItemCountPerPage, directoryId, page, ref response);
                    // Requests up to ItemCountPerPage (300) entries of the given album page;
                    // response is filled through ref.
                    if (result == CLStatus.OK)
                    {
                        childrenAll = new List<Child>();

                        children = response?.Children;

                        if (children != null)
                        {
                            childrenAll.AddRange(children);
                        }

                        DebugLog.Info(this, "[CloudLink] GetFileList OK. (Page: " + page.ToString() + ", Count: " + childrenAll.Count.ToString() + ")");
                    }
                    else if (result == CLStatus.AccessTokenError)
                    {
                        // On a token error, re-authenticate and retry once; any other failing
                        // status leaves both lists null.
                        result = Authenticate();
                        if (result == CLStatus.OK)
                        {
                            // Retry
                            result = CloudLinkService.Instance.GetFileList(serviceId, ItemCountPerPage, directoryId, page, ref response);
                            if (result == CLStatus.OK)
                            {
                                childrenAll = new List<Child>();

                                children = response?.Children;

                                if (children != null)
                                {
                                    childrenAll.AddRange(children);
                                }
                            }
                        }
                    }

                    // A page with fewer entries than a full page is the last one. For example, 300
                    // entries leave hasReachedEnd false, 120 set it true, and a missing Children
                    // list also counts as the end.
                    hasReachedEnd = children == null || children?.Count < ItemCountPerPage;

                    // Response not found
                    if (children == null && childrenAll != null)
                    {
                        // An OK response without Children yields an empty page marked as the end,
                        // not an error.
                        return (new List<ICloudPhoto>(), hasReachedEnd);
                    }

                    // Response error
                    if (childrenAll == null) 
                    {
                        // childrenAll is null only when no GetFileList call returned OK: the first
                        // status was some other error, or re-authentication or the retry failed.
                        throw new InvalidOperationException("GetFileList Failed.");
                    }

                    // Create Photo (cloud photo) --(*1)
                    // - Since only the information you receive in response is acquired, access to the cloud does not occur in this process.
                    // - I only want Cloudlink account logged in when displaying the PhotoLocation dropdown list.
                    var directories = new List<PhotoLocation>();
                    var photos = new List<IPhoto>();
                    foreach (var child in childrenAll)
                    {
                        // Cancellation support
                        cancelToken.ThrowIfCancellationRequested();

                        // Timestamps are parsed with the current culture; an empty or unparsable
                        // DateTime leaves the photo's timestamp null.
                        DateTime? timestamp = default;
                        if (!string.IsNullOrEmpty(child.DateTime))
                        {
                            try
                            {
                                if (DateTime.TryParse(child.DateTime, out var result2))
                                {
                                    timestamp = result2;
                                }
                            }
                            catch (Exception)
                            {
                                if (DateTime.TryParse(child.DateTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result2))
                                {
                                    timestamp = result2;
                                }
                            }
                        }

                        // Entries with the directory MIME type become sub-album locations whose
                        // AlbumId is the album being listed, so the caller can descend into them
                        // with another Query.
                        if (@"text/directory" == child?.MimeType) // directory 
                        {
                            var photoLocation = new PhotoLocation
                            {
                                Id = child?.EntryID,
                                AlbumId = directoryId,
                                DisplayTitle = child?.Name,
                                IconSource = "ic_albumselect_album",
                                IsLocal = false
                            };

                            directories?.Add(photoLocation);
                        }
                        else if (PhotoSelectionService.Instance.IsSupportImageType(child.MimeType)) // photo
                        {
                            // Default constructor cannot be used in Plugin
                            var photo = DependencyService.Get<IPhoto>(DependencyFetchTarget.NewInstance);
                            // Each photo is a new platform instance from DependencyService. Only
                            // the first thumbnail is passed, and entries whose MIME type is
                            // neither a directory nor a supported image are dropped.
                            photo?.UpdateProperty(child?.EntryID, null, "0", "0", ExifOrientation.Normal0,
                                                  serviceId, directoryId, child?.Name, child?.MimeType, timestamp,
                                                  child?.Thumbnail[0]);

                            photos?.Add(photo);
                        }
                    }
                    // Directories come before photos in the result, whatever their order in the
                    // response.
                    cloudPhotos = new List<ICloudPhoto>(directories);
                    cloudPhotos.AddRange(photos);
                }
                catch (Exception e)
                {
                    DebugLog.Error(this, e);
                    // Logged, then rethrown so the caller sees cancellation and request failures.
                    throw;
                }

                return (cloudPhotos, hasReachedEnd);
            }
        }

        /// <summary>
        /// Download cloud files.
        /// </summary>
        /// <param name="photo">Photo of cloud to download</param>
        public void DownloadFullImage(IPhoto photo)
        {
            lock (_thisLock)
            {
                // Rejects photos with no ID, location or MIME type, and rejects directory entries.
                if (string.IsNullOrEmpty(photo?.Id) ||
                    string.IsNullOrEmpty(photo.LocationId) ||
                    string.IsNullOrEmpty(photo.MimeType) ||
                    photo.MimeType == @"text/directory")
                {
                    throw new ArgumentNullException(nameof(photo));
                }

                try
                {
                    var downloadImages = PathEx.GetDirectoryPath(DirectoryKey.CloudLinkDownloadImages);
                    // The cache file name is the MD5 hash of the photo ID plus an extension taken
                    // from the MIME type, so the same ID and MIME type always map to the same
                    // path.
                    var fileName = CoreUtils.CreateMD5Hash(photo?.Id) +
                                   MimeType.GetFileExtension(photo?.MimeType);
                    var fullPath = Path.Combine(downloadImages, fileName);

                    // Already downloaded
                    if (FileEx.Exists(fullPath))
                    {
                        // A cached file skips everything else, including the connection check, so
                        // photos downloaded earlier load without network access.
                        photo?.UpdateProperty(null, fullPath);
                        return;
                    }

                    // Directory confirmation
                    if (!FileEx.Exists(downloadImages))
                    {
                        FileEx.CreateDirectory(downloadImages);
                    }

                    // Get work URL
                    var downloadUrl = GetDownloadURL(photo.LocationId, photo?.Id);
                    if (string.IsNullOrEmpty(downloadUrl))
                    {
                        throw new InvalidOperationException("Get DownloadURL Failed.");
                    }

                    // Download
                    if (CloudLinkService.Instance.DownloadFile(downloadUrl, fullPath) == CLStatus.OK)
                    {
                        // The local path is recorded on the photo only after a successful
                        // download.
                        photo?.UpdateProperty(null, fullPath);
                    }
                    else
                    {
                        throw new InvalidOperationException("DownloadFile Failed.");
                    }
                }
                catch (Exception e)
                {
                    DebugLog.Error(this, e);
                    // Logged, then rethrown to the caller.
                    throw;
                }
            }
        }

        /// <summary>
        /// Delete all files that have been downloaded so far.
        /// </summary>
        public static void ClearDownloadImage()
        {
            try
            {
                // Removes every cached full image, so later DownloadFullImage calls fetch them
                // again.
                var downloadImages = PathEx.GetDirectoryPath(DirectoryKey.CloudLinkDownloadImages);
                if (FileEx.Exists(downloadImages))
                {
                    FileEx.DeleteDirectory(downloadImages, true);
                }
            }
            catch (Exception e)
            {
                // The method is static, so no instance is passed to the log; errors are not
                // rethrown.
                DebugLog.Error(null, e);
            }
        }

        #endregion

        #region Cloud service login

        /// <summary>
        /// Get login URL.
        /// </summary>
        /// <param name="serviceId">Service target</param>
        /// <returns>URL</returns>
        public string GetLoginURL(string serviceId)
        {
            lock (_thisLock)
            {
                // An empty service ID returns an empty string without touching the network.
                if (string.IsNullOrEmpty(serviceId))
                {
                    return string.Empty;
                }

                string url = string.Empty;
                string resultMessage = string.Empty;

                try
                {
                    CLStatus result = CLStatus.Error;

                    // To use CloudLink, check the connection
                    CheckCloudLinkConnection();

                    // Get Access Token
                    if (!CloudLinkService.Instance.HasAccessToken)
                    {
                        result = Authenticate();
                        if (result != CLStatus.OK)
                        {
                            throw new InvalidOperationException("Get AccessToken Failed.");
                        }
                    }

                    // get url
                    result = CloudLinkService.Instance.LoginWith(serviceId, ref resultMessage);
                    // Success here is the ServiceSignInURL status, not OK; the sign-in URL arrives
                    // in resultMessage.
                    if (result == CLStatus.ServiceSignInURL)
                    {
                        url = resultMessage;
                    }
                    else if (result == CLStatus.AccessTokenError)
                    {
                        // One re-authentication and retry; any other status leaves url empty.
                        result = Authenticate();
                        if (result == CLStatus.OK)
                        {
                            // Retry
                            result = CloudLinkService.Instance.LoginWith(serviceId, ref resultMessage);
                            if (result == CLStatus.ServiceSignInURL)
                            {
                                url = resultMessage;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    DebugLog.Error(this, e);
                    // Every failure, including DNS resolution and authentication, comes back as an
                    // empty string, so callers test for empty rather than catch.
                    return string.Empty;
                }

                // response
                return url;
            }
        }

        /// <summary>
        /// Get logout URL.
        /// </summary>
        /// <param name="serviceId">Service target</param>
        /// <returns>URL</returns>
        public string GetLogoutURL(string serviceId)
        {
            lock (_thisLock)
            {
                if (string.IsNullOrEmpty(serviceId))
                {
                    return string.Empty;
                }

                string url = string.Empty;
                string resultMessage = string.Empty;

                try
                {
                    CLStatus result = CLStatus.Error;

                    // To use CloudLink, check the connection
                    CheckCloudLinkConnection();

                    // Get Access Token
                    if (!CloudLinkService.Instance.HasAccessToken)
                    {
                        result = Authenticate();
                        if (result != CLStatus.OK)
                        {
                            throw new InvalidOperationException("Get AccessToken Failed.");
                        }
                    }

                    // get url
                    result = CloudLinkService.Instance.DeleteAccessToken(serviceId, ref resultMessage);
                    // Logout goes through DeleteAccessToken for the service; an OK status carries
                    // the logout URL in resultMessage.
                    if (result == CLStatus.OK)
                    {
                        url = resultMessage;
                    }
                    else if (result == CLStatus.AccessTokenError)
                    {
                        result = Authenticate();
                        if (result == CLStatus.OK)
                        {
                            // Retry
                            result = CloudLinkService.Instance.DeleteAccessToken(serviceId, ref resultMessage);
                            if (result == CLStatus.OK)
                            {
                                url = resultMessage;
                            }

                        }
                    }
                }
                catch (Exception e)
                {
                    DebugLog.Error(this, e);
                    // As with the login URL, failures map to an empty string instead of an
                    // exception.
                    return string.Empty;
                }

                // response
                return url;
            }
        }

        /// <summary>
        /// Perform CloudLink service logout for all available PhotoLocations.
        /// </summary>
        /// <returns>Array of logout URL</returns>
        public List<string> CloudServiceAllLogout()
        {
            lock (_thisLock)
            {
                var urlList = new List<string>();

                try
                {
                    // To use CloudLink, check the connection
                    CheckCloudLinkConnection();

                    // The service list may come from the local cache, and an empty list is treated
                    // as a failure. The nested calls take _thisLock again, which works because a
                    // C# lock can be re-entered by the thread that holds it.
                    var locations = EnumCloudServices();
                    if (locations == null ||
                        !locations.Any())
                    {
                        throw new InvalidOperationException("Get ServiceList Failed.");
                    }

                    foreach (var location in locations)
                    {
                        // Logout
                        string url = GetLogoutURL(location.Id);
                        // A failed logout drops only that service's URL, since GetLogoutURL
                        // returns an empty string instead of throwing.
                        if (!string.IsNullOrEmpty(url))
                        {
                            urlList.Add(url);
                        }
                    }
                }
                catch (Exception e)
                {
                    DebugLog.Error(this, e);
                    // Connection or enumeration failures are logged and rethrown, so no partial
                    // URL list is returned.
                    throw;
                }

                return urlList;
            }
        }

        /// <summary>
        /// Get the account service information.
        /// </summary>
        /// <param name="serviceId">Service target</param>
        /// <returns>UserID</returns>
        public string GetUserInfo(string serviceId)
        {
            lock (_thisLock)
            {
                // An empty service ID returns an empty string without touching the network.
                if (string.IsNullOrEmpty(serviceId))
                {
                    return string.Empty;
                }

                string userId = string.Empty;
                string resultMessage = string.Empty;

                try
                {
                    CLStatus result = CLStatus.Error;

                    // To use CloudLink, check the connection
                    CheckCloudLinkConnection();

                    // Get Access Token
                    if (!CloudLinkService.Instance.HasAccessToken)
                    {
                        result = Authenticate();
                        if (result != CLStatus.OK)
                        {
                            throw new InvalidOperationException("Get AccessToken Failed.");
                        }
                    }

                    // get
                    result = CloudLinkService.Instance.GetUserInfo(serviceId, ref resultMessage);
                    // On OK, resultMessage holds the user ID; any other final status leaves it
                    // empty.
                    if (result == CLStatus.OK)
                    {
                        userId = resultMessage;
                    }
                    else if (result == CLStatus.AccessTokenError)
                    {
                        result = Authenticate();
                        if (result == CLStatus.OK)
                        {
                            // Retry
                            result = CloudLinkService.Instance.GetUserInfo(serviceId, ref resultMessage);
                            if (result == CLStatus.OK)
                            {
                                userId = resultMessage;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    DebugLog.Error(this, e);
                    // Unlike the URL getters, exceptions are rethrown here, while a non-OK status
                    // still returns an empty user ID.
                    throw;
                }

                // response
                return userId;
            }
        }

        #endregion

        #region CloudLink internal API

        /// <summary>
        /// Application authentication (get access token).
        /// </summary>
        private CLStatus Authenticate()
        {
            // Acquisition DeviceID
            var id = AppInfo.AppInfo.DeviceID;
            // Without a device ID, no request is made and Error is returned.
            if (string.IsNullOrEmpty(id))
            {
                return CLStatus.Error;
            }

            // Get application ID
            var appId = string.Empty;
            // The application ID is chosen by runtime platform; any platform other than Android or
            // iOS gets Error.
            if (Device.RuntimePlatform == @"Android")
            {
                appId = ApplicationIdAndroid;
            }
            else if (Device.RuntimePlatform == @"iOS")
            {
                appId = ApplicationIdiOS;
            }
            if (string.IsNullOrEmpty(appId))
            {
                return CLStatus.Error;
            }

            var service = CloudLinkService.Instance;

            // Nothing is caught here, so exceptions from the service reach the calling method's
            // catch block.
            try
            {
                // The user agent carries the app version for the registration and token requests
                // that follow.
                service.SetCcbUserAgent(Xamarin.Essentials.AppInfo.VersionString); // Specify application version information

                // Application authentication (get access token)
                var result = service.ClientRegstration(id, appId);
                // Registration must succeed before a token is requested; the first non-OK status
                // is returned unchanged.
                if (result == CLStatus.OK)
                {
                    result = service.GetAccessToken();
                }
                return result;
            }
            finally
            {
                // Headers are reset whether authentication succeeds, fails or throws, so the user
                // agent set above does not stay on later requests.
                service.ResetHeaders();
            }
        }

        /// <summary>
        /// Get cloud file download URL.
        /// </summary>
        /// <param name="serviceId">Service target</param>
        /// <param name="fileId">File ID</param>
        /// <returns>URL</returns>
        private string GetDownloadURL(string serviceId, string fileId)
        {
            // Returns the URL, or an empty string for every failure, including DNS, a missing
            // token and a failed retry.
            string downloadUrl = string.Empty;
            FileResponse response = null;

            try
            {
                CLStatus result = CLStatus.Error;

                // To use CloudLink, check the connection
                CheckCloudLinkConnection();

                // Get Access Token
                if (!CloudLinkService.Instance.HasAccessToken)
                {
                    result = Authenticate();
                    if (result != CLStatus.OK)
                    {
                        throw new InvalidOperationException("Get AccessToken Failed.");
                    }
                }

                // obtain for
                result = CloudLinkService.Instance.GetFileDownloadURL(serviceId, fileId, ref response);
                // On OK, the URL comes from the response filled through ref; a null response also
                // yields null.
                if (result == CLStatus.OK)
                {
                    downloadUrl = response?.Url;
                }
                else if (result == CLStatus.AccessTokenError)
                {
                    // One re-authentication and retry on a token error, as in the other service
                    // requests.
                    result = Authenticate();
                    if (result == CLStatus.OK)
                    {
                        // Retry
                        result = CloudLinkService.Instance.GetFileDownloadURL(serviceId, fileId, ref response);
                        if (result == CLStatus.OK)
                        {
                            downloadUrl = response?.Url;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
                return string.Empty;
            }

            return downloadUrl;
        }

        /// <summary>
        /// CloudLink connection confirmation.
        /// </summary>
        private void CheckCloudLinkConnection()
        {
            // auto kind authentication URL
            var uri = new Uri(CloudLinkService.AuthUrl);
            // The resolved addresses are discarded; the call only throws early when a host cannot
            // be resolved. Each caller's catch then logs that and either rethrows or returns an
            // empty result.
            Dns.GetHostAddresses(uri.DnsSafeHost); // May generate SocketException

            // CloudLink API URL
            var uri_api = new Uri(CloudLinkService.ApiUrl);
            // Both the authentication host and the API host must resolve, in this order, before
            // any CloudLink request is made.
            Dns.GetHostAddresses(uri_api.DnsSafeHost); // May generate SocketException
        }

        #endregion
    }

    #endregion
}
