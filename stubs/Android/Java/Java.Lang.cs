// Stand-in for the Java.Lang binding (the Java runtime as Xamarin.Android shows it): the base object of
// every Android peer, reflection on it, the runtime's memory figures and clock, and the Java exceptions the
// code catches. Memory and time are .NET's.
using System;
using System.Linq;
using System.Reflection;

namespace Java.Lang
{
    /// <summary>Base of every Java peer. Disposing releases nothing here (there is no Java side).</summary>
    public class Object : IDisposable
    {
        public Object()
        {
        }

        /// <summary>The Java class of this object.</summary>
        public Class Class => Class.FromType(GetType());

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>Unboxes a java.lang.Boolean.</summary>
        public static explicit operator bool(Object value) => (bool)((Boxed)value).Value;

        internal sealed class Boxed : Object
        {
            public Boxed(object value) => Value = value;
            public object Value { get; }
            public override string ToString() => Value?.ToString();
        }
    }

    public sealed class Class : Object
    {
        private Class(Type type) => Type = type;

        internal Type Type { get; }

        public static Class FromType(Type type) => new Class(type ?? throw new ArgumentNullException(nameof(type)));

        /// <summary>The public methods, under Java's (camelCase) names.</summary>
        public Reflect.Method[] GetMethods()
        {
            return Type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .Where(m => !m.IsSpecialName)
                .Select(m => new Reflect.Method(m))
                .ToArray();
        }
    }

    /// <summary>java.lang.Throwable; every Java exception the code catches derives from it.</summary>
    public class Throwable : System.Exception
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }
    }

    public class OutOfMemoryError : Throwable
    {
        public OutOfMemoryError()
        {
        }

        public OutOfMemoryError(string message) : base(message)
        {
        }
    }

    public sealed class Runtime : Object
    {
        private static readonly Runtime _runtime = new Runtime();

        private Runtime()
        {
        }

        public static Runtime GetRuntime() => _runtime;

        public void Gc() => GC.Collect();

        /// <summary>Bytes the heap currently takes.</summary>
        public long TotalMemory() => Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, GC.GetTotalMemory(false));

        /// <summary>Bytes of the heap not in use.</summary>
        public long FreeMemory() => Math.Max(0, TotalMemory() - GC.GetTotalMemory(false));
    }

    public static class JavaSystem
    {
        public static void Gc() => GC.Collect();

        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public class Thread : Object
    {
        public static void Sleep(long millis) => System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(millis));
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Method : Object
    {
        private readonly MethodInfo _method;

        internal Method(MethodInfo method) => _method = method;

        /// <summary>The Java name: the .NET name with its first letter in lower case.</summary>
        public string Name => char.ToLowerInvariant(_method.Name[0]) + _method.Name.Substring(1);

        public Object Invoke(Object obj, params Object[] args)
        {
            var values = (args ?? new Object[0]).Select(a => a is Object.Boxed b ? b.Value : (object)a).ToArray();
            var result = _method.Invoke(_method.IsStatic ? null : obj, values);
            return result == null ? null : result as Object ?? new Object.Boxed(result);
        }
    }
}
