using System.IO;
using Xunit;

namespace Tests.Libs
{
    public class TempFileTests
    {
        [Fact]
        public void TempFileSetMakesFilesAndDeletesThemOnDispose()
        {
            string first, second;
            using (var files = new TempFileSet("BE"))
            {
                first = files.GetTempFile();
                second = files.GetTempFile();

                Assert.True(File.Exists(first));
                Assert.NotEqual(first, second);
                Assert.StartsWith("BE", Path.GetFileName(first));
            }

            Assert.False(File.Exists(first));
            Assert.False(File.Exists(second));
        }
    }
}
