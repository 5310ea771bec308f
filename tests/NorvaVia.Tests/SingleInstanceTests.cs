using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Shell;
using Xunit;

namespace NorvaVia.Tests
{
    public class SingleInstanceTests
    {
        class FirstApp : ISingleInstanceApp
        {
            public IList<string> Args;
            public readonly ManualResetEvent Signalled = new ManualResetEvent(false);
            public bool SignalExternalCommandLineArgs(IList<string> args) { Args = args; Signalled.Set(); return true; }
        }

        [Fact]
        public void ASecondLaunchHandsItsArgumentsToTheFirstInstance()
        {
            string unique = "NorvaVia.Tests " + Guid.NewGuid().ToString("N");
            var first = new FirstApp();
            SingleInstance<FirstApp>.Receiver = first;
            Assert.True(SingleInstance<FirstApp>.InitializeAsFirstInstance(unique));
            try
            {
                // A later launch (here in the same process) sends its command line and stops.
                Assert.False(SingleInstance<FirstApp>.InitializeAsFirstInstance(unique));
                Assert.True(first.Signalled.WaitOne(10000));
                Assert.Equal(Environment.GetCommandLineArgs(), first.Args);
            }
            finally { SingleInstance<FirstApp>.Cleanup(); }
        }
    }
}
