/*
 * Provides an IBaseImage with fixed metadata: a 120×160 size, normal orientation, no file path,
 * and Exists always true. Its pixels come from an embedded resource whose name is the Id. Both
 * LoadImage overloads return the same resource stream. The size and scale arguments of the second
 * overload are ignored.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using FENLEDEX.Library;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Log;


namespace FENLEDEX.Models.Photo
{
    public class TmpPhoto : IBaseImage
    {
        public string           Path            { get { return null; } }
        public int              Width           { get { return   120; } }
        public int              Height          { get { return   160; } }
        public ExifOrientation  Orientation     { get { return  ExifOrientation.NORMAL; } }
        public bool             Exists          { get { return true; } }
        public DateTime?        DateTimeOriginal { get; }
        /// <summary>
        /// Used as the Id until a caller sets a resource name.
        /// </summary>
        public const string     DefaultId   = "NotValidItemKey";
        public string           Id          { get; set; }  = DefaultId;

        public Stream           LoadImage()
        {
            try {
                var assembly    = GetType().GetTypeInfo().Assembly;
                // The resource is looked up in the assembly that defines this class.
                // GetManifestResourceStream returns null when no resource has this name.
                return assembly.GetManifestResourceStream(Id);
            } catch (System.Exception e) {
                // The error is logged and then rethrown unchanged to the caller.
                DebugLog.Error(null, e);
                throw;
            }
        }

        public Stream           LoadImage(Size targetSize, bool isReflectScreenScale = true)
        {
            return LoadImage();
        }
    }
}
