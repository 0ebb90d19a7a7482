/*
 * Checks that QBInstanceFinderHelper.CloseQuickStartProcess ends a running background process
 * named QBW22, and that it reports whether it ended one.
 */
namespace QfmExternalCommunication.Tests
{
    using System.Diagnostics;
    using System.IO;
    using Xunit;

    [Collection(StaticStateCollection.Name)]
    public class QBInstanceFinderHelperTests
    {
        [Fact]
        public void CloseQuickStartProcess_EndsTheBackgroundProcess()
        {
            using (StandInFolder folder = new StandInFolder())
            {
                // A copy of /bin/sleep named QBW22 gives a process with that name that lives for
                // 60 seconds. This needs a Unix-like system.
                string program = Path.Combine(folder.FolderPath, "QBW22");
                File.Copy("/bin/sleep", program);
                using (Process background = Process.Start(program, "60"))
                {
                    Assert.True(QBInstanceFinderHelper.CloseQuickStartProcess());
                    // Waits up to 5000 ms so that the kill has taken effect before the next call.
                    Assert.True(background.WaitForExit(5000));
                }

                // No such process is left, so the second call reports false.
                Assert.False(QBInstanceFinderHelper.CloseQuickStartProcess());
            }
        }
    }
}
