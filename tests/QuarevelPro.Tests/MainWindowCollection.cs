using System;
using Xunit;

// Mono's drawing (libgdiplus, pango) is not safe from two test threads at once: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuarevelPro.Tests
{
    /// <summary>
    /// The tests that open the program's windows run one at a time, and the settings they leave
    /// (chosen tabs, window places, the last method used) are put back after them.
    /// </summary>
    [CollectionDefinition("MainWindow")]
    public class MainWindowCollection : ICollectionFixture<MainWindowCollection.KeptSettings>
    {
        public sealed class KeptSettings : IDisposable
        {
            private readonly SettingsKeeper keeper = new SettingsKeeper(@"Software\Quarevel", @"Software\ObtaZo");

            public void Dispose()
            {
                keeper.Dispose();
            }
        }
    }
}
