namespace FENLEDEX.Models.Photo
{
    /// <summary>
    /// Where a photo is stored.
    /// </summary>
    public static class StorageMediaStatus
    {
        /// <summary>
        /// LocationId of the photos of the phone's own photo library (the other ids are cloud services).
        /// </summary>
        public const string StorageMediaLocalId = FENLEDEX.iOS.Models.Photo.PhotoLocation.LocalId;
    }
}
