using System;
using System.IO;
using Telranor.Utilities;
using Xunit;

namespace Tests
{
    public class TelranorUtilitiesTests
    {
        [Fact]
        public void GdDirectoriesAreTheFolderUnderTheSharedRoots()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            Assert.Equal(Path.Combine(appData, "Contoso Instruments"), Paths.GetGdAppDataDirectory());
            Assert.Equal(Path.Combine(Paths.GetProgramFilesDirectory(), "Contoso Instruments"), Paths.GetGdProgramFilesDirectory());
        }
    }
}
