using System;
using System.IO;

namespace BestiaireAddin.Tests
{
    /// <summary>
    /// Gives each test its own site checkout path. Paths under it are built as the add-in builds
    /// them, with "\\": on Linux the backslash is part of a file name, so everything the code
    /// writes lands in Root, which is removed afterwards.
    /// </summary>
    public abstract class CheckoutTest : IDisposable
    {
        protected readonly string Root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        protected readonly string BasePath;

        protected CheckoutTest()
        {
            Directory.CreateDirectory(Root);
            BasePath = Path.Combine(Root, "bestiaire_reborn");
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
