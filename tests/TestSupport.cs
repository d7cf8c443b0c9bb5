using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace DataWallet.Tests
{
    internal static class Isolation
    {
        /// <summary>
        /// Before any test, HOME and Mono's machine registry point at an emptied temporary folder,
        /// so that registry starts empty and the machine's own stays untouched.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            string home = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dwtest-home");
            if (Directory.Exists(home))
                Directory.Delete(home, true);
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", System.IO.Path.Combine(home, "registry"));
        }
    }

    /// <summary>A temporary folder, removed on dispose.</summary>
    public sealed class TempFolder : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dwtest" + Guid.NewGuid().ToString("N"));
        public TempFolder() { Directory.CreateDirectory(Path); }
        public string File(string name) { return System.IO.Path.Combine(Path, name); }
        public void Dispose() { try { Directory.Delete(Path, true); } catch (IOException) { } }
    }
}
