/*
 * Runs the app twice through PhoneRun against the same data directory, each time from a short
 * script of taps ending in quit. The first run must show the licence page and reach Home after
 * agreeing, and the second must open Home without the licence. The directory and a ".script" file
 * next to it are deleted afterwards.
 */
using System;
using System.IO;
using Xunit;

namespace FENLEDEX.Tests.Jobs
{
    public class StartJobTests
    {
        [Fact]
        public void First_launch_goes_through_the_licence_to_Home_and_a_second_start_opens_Home()
        {
            var data = Path.Combine(Path.GetTempPath(), "fenledex-start-" + Guid.NewGuid().ToString("N"));
            try
            {
                var first = PhoneRun.Run(data, "tap ctl_eula_agree", "tap Agree", "quit");
                Assert.Contains("page EulaPage \"End User License Agreement\"", first);
                Assert.Contains("> tap ctl_eula_agree", first);
                // Searching only after the "> tap Agree" echo proves Home appears after that tap;
                // if the echo is missing, IndexOf gives -1 and Substring throws.
                Assert.Contains("[stack: HomePage", first.Substring(first.IndexOf("> tap Agree", StringComparison.Ordinal)));

                var second = PhoneRun.Run(data, "quit");
                Assert.DoesNotContain("EulaPage", second);
                Assert.Contains("[stack: HomePage", second);
            }
            finally
            {
                if (Directory.Exists(data)) Directory.Delete(data, true);
                File.Delete(data + ".script");
            }
        }
    }
}
