// Stand-in for the app's compiled resources (resources.arsc): an id is named by the app's generated
// Resource class (its nested Drawable, Layout, Id ... classes of const ints), and the picture or layout of
// that name is a file in one of StubHost.ResourceDirectories (drawable*/NAME.png, layout*/NAME.xml ...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Android
{
    internal static class ResourceTable
    {
        private static readonly string[] PictureExtensions = { ".png", ".jpg", ".jpeg", ".gif", ".webp", ".bmp" };
        private static Dictionary<int, (string kind, string name)> _byId;
        private static Dictionary<(string kind, string name), int> _byName;
        private static Type _resourceClass;

        /// <summary>The app's Resource class: a type named Resource with nested classes of ids, in the
        /// application's assembly or an assembly of one of its activities.</summary>
        private static Type ResourceClass
        {
            get
            {
                if (_resourceClass != null)
                {
                    return _resourceClass;
                }
                var assemblies = new List<Assembly>();
                if (App.Application.Context != null)
                {
                    assemblies.Add(App.Application.Context.GetType().Assembly);
                }
                assemblies.AddRange(ActivityManager.Snapshot().Select(a => a.GetType().Assembly));
                assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
                foreach (var assembly in assemblies.Distinct())
                {
                    if (assembly == typeof(ResourceTable).Assembly || assembly.IsDynamic)
                    {
                        continue;
                    }
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types.Where(t => t != null).ToArray();
                    }
                    var found = types.FirstOrDefault(t => t.Name == "Resource" && t.IsClass && (t.GetNestedType("Layout") != null || t.GetNestedType("Drawable") != null || t.GetNestedType("Id") != null));
                    if (found != null)
                    {
                        return _resourceClass = found;
                    }
                }
                return null;
            }
        }

        private static void Load()
        {
            if (_byId != null)
            {
                return;
            }
            var byId = new Dictionary<int, (string, string)>();
            var byName = new Dictionary<(string, string), int>();
            var resource = ResourceClass;
            if (resource == null)
            {
                // Nothing to name yet; try again on the next lookup.
                return;
            }
            foreach (var nested in resource.GetNestedTypes())
            {
                var kind = nested.Name.ToLowerInvariant();
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (field.FieldType == typeof(int))
                    {
                        var id = (int)field.GetValue(null);
                        byId[id] = (kind, field.Name);
                        byName[(kind, field.Name)] = id;
                    }
                }
            }
            _byName = byName;
            _byId = byId;
        }

        /// <summary>(kind, name) of an id, e.g. ("drawable", "icon"), or null when the app has no such id.</summary>
        public static (string kind, string name)? GetName(int id)
        {
            Load();
            return _byId != null && _byId.TryGetValue(id, out var n) ? n : ((string, string)?)null;
        }

        public static int GetId(string kind, string name)
        {
            Load();
            return _byName != null && _byName.TryGetValue((kind, name), out var id) ? id : 0;
        }

        /// <summary>The file of a drawable, mipmap or layout id, or null.</summary>
        public static string FindFile(int id)
        {
            var n = GetName(id);
            if (n == null)
            {
                return null;
            }
            var (kind, name) = n.Value;
            var extensions = kind == "layout" || kind == "xml" ? new[] { ".xml", ".axml" } : PictureExtensions;
            foreach (var root in Roots())
            {
                if (!Directory.Exists(root))
                {
                    continue;
                }
                // Of the folders whose name before the first dash is the kind (drawable,
                // drawable-hdpi ...), the shortest names are tried first, so drawable/ is searched
                // before drawable-xxhdpi/. The screen's density and other qualifiers play no part
                // here, unlike Android, which picks the folder that best matches the device's
                // configuration.
                foreach (var dir in Directory.GetDirectories(root).Where(d => Path.GetFileName(d).Split('-')[0].Equals(kind, StringComparison.OrdinalIgnoreCase)).OrderBy(d => d.Length))
                {
                    foreach (var ext in extensions)
                    {
                        var file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileName(f).Equals(name + ext, StringComparison.OrdinalIgnoreCase));
                        if (file != null)
                        {
                            return file;
                        }
                    }
                }
            }
            return null;
        }

        private static IEnumerable<string> Roots()
        {
            if (StubHost.ResourceDirectories.Count > 0)
            {
                return StubHost.ResourceDirectories;
            }
            var assembly = ResourceClass?.Assembly ?? App.Application.Context?.GetType().Assembly;
            var dir = assembly == null || string.IsNullOrEmpty(assembly.Location) ? AppContext.BaseDirectory : Path.GetDirectoryName(assembly.Location);
            return new[] { Path.Combine(dir, "Resources") };
        }
    }
}
