// Stand-in for the Java.IO binding: java.io.File (a path, normalised the way Java does) and the file
// descriptor handed out by ParcelFileDescriptor (here it names the file it was opened on).
using System;

namespace Java.IO
{
    public interface ISerializable
    {
    }

    public class File : Java.Lang.Object, ISerializable
    {
        private readonly string _path;

        public File(string pathname)
        {
            if (pathname == null)
            {
                throw new ArgumentNullException(nameof(pathname));
            }
            // Java drops repeated and trailing separators.
            var p = pathname;
            while (p.Contains("//"))
            {
                p = p.Replace("//", "/");
            }
            if (p.Length > 1 && p.EndsWith("/"))
            {
                p = p.Substring(0, p.Length - 1);
            }
            _path = p;
        }

        public string Path => _path;

        /// <summary>The path, made absolute against the current folder when it is relative.</summary>
        public string AbsolutePath => _path.StartsWith("/") ? _path : new File(System.IO.Path.Combine(System.Environment.CurrentDirectory, _path)).Path;

        public override string ToString() => _path;
    }

    public sealed class FileDescriptor : Java.Lang.Object
    {
        internal FileDescriptor(string path) => FilePath = path;

        internal string FilePath { get; }
    }

    public class IOException : Java.Lang.Throwable
    {
        public IOException()
        {
        }

        public IOException(string message) : base(message)
        {
        }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException()
        {
        }

        public FileNotFoundException(string message) : base(message)
        {
        }
    }
}
