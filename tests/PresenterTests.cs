/*
 * Drives the main menu presenter through the listeners it registers on a mocked view, with real
 * record and menu models behind it. Each test writes record bytes from ModelTests into its own
 * temporary folder and fires a captured open listener. It then checks how many records
 * FormattedDataModel read and what the presenter wrote back to the view.
 */
using System;
using System.IO;
using System.Linq;
using DataTransfer;
using Domain;
using Model;
using Moq;
using Presenter;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The record viewer's main menu presenter (023 Presenter) over its real models, with the
    /// viewer's window standing in as a mock of the view.
    /// </summary>
    [Collection("RecordViewer")]
    public class PresenterTests : IDisposable
    {
        /// <summary>
        /// xUnit builds the class once per test, so each test gets a new Guid, its own folder, and
        /// Dispose removes that folder again.
        /// </summary>
        private readonly string mFolder = Path.Combine(Path.GetTempPath(), "PresenterTests-" + Guid.NewGuid().ToString("N"));
        private readonly Mock<IMainMenuView> mView = new Mock<IMainMenuView>();
        private readonly FormattedDataModel mData;
        private ObjectDelegate mOpenFile;
        private ObjectDelegate mOpenTdr;
        private readonly MainMenuModel mModel;
        private EventDelegate mMenuClick;

        public PresenterTests()
        {
            Directory.CreateDirectory(mFolder);
            // This is static state shared across tests; the RecordViewer collection keeps the
            // tests in that collection from running in parallel.
            TdrProperties.ServerConnected = false;
            new MainModel();
            mModel = new MainMenuModel();
            mData = new FormattedDataModel();
            new ClientConnectionModel();

            // Every view property now stores what is written to it, so the presenter's writes can
            // be read back and MaxRecords can be preset.
            mView.SetupAllProperties();
            mView.Object.MaxRecords = "1000";
            // The presenter subscribes through these methods, so these setups must exist before it
            // is built. Each callback keeps the listener so the tests can fire it directly.
            mView.Setup(v => v.SubscribeOpenFile(It.IsAny<ObjectDelegate>())).Callback<ObjectDelegate>(listener => mOpenFile = listener);
            mView.Setup(v => v.SubscribeOpenTdr(It.IsAny<ObjectDelegate>())).Callback<ObjectDelegate>(listener => mOpenTdr = listener);
            mView.Setup(v => v.SubscribeMenuClickEvent(It.IsAny<EventDelegate>())).Callback<EventDelegate>(listener => mMenuClick = listener);
            new MainMenuPresenter(mModel, mView.Object);
        }

        public void Dispose()
        {
            Directory.Delete(mFolder, true);
        }

        [Fact]
        public void OpenFile_ATdrFileIsReadAsRecords_AndTheMenuFollowsTheSelectedRecord()
        {
            string fileName = Path.Combine(mFolder, "log.tdr");
            // Three case records are followed by one wave record, written back to back, which is
            // why four records are expected.
            File.WriteAllBytes(fileName, ModelTests.CaseRecords().Concat(new[] { ModelTests.WaveRecord() }).SelectMany(r => r).ToArray());

            mOpenFile(fileName);

            Assert.Equal(4, mData.GetRecordList().Count);
            mView.VerifySet(v => v.CurrentFile = "log.tdr");
            Assert.Equal(TdrProperties.ProcessingModeEnum.TdrOnly, mView.Object.DataRecordMode);
            mView.Verify(v => v.DisplayErrorDialog(It.IsAny<string>(), It.IsAny<string>()), Times.Never());

            // The selection is set before the click, because the asserts read the enabled flags
            // the presenter writes once the click fires.
            mData.TreeSelection = new TreeSelectionDto(TreeSelectionDto.NodeTypeEnum.DataRecordType, null, null, null, null, 4);
            mMenuClick();
            Assert.True(mView.Object.ExportGraphToCsvEnabled);
            Assert.True(mView.Object.DisplayWaveformDataEnabled);
            Assert.False(mView.Object.SaveAsBinaryEnabled);

            mData.TreeSelection = new TreeSelectionDto(TreeSelectionDto.NodeTypeEnum.DataRecordType, null, null, null, null, 1);
            mMenuClick();
            Assert.False(mView.Object.ExportGraphToCsvEnabled);
            Assert.False(mView.Object.Print12LeadEcgEnabled);
        }

        [Fact]
        public void OpenTdr_AFileWithAnUpperCaseExtensionIsRead_AndItsFolderRemembered()
        {
            // The name and extension are upper case and the file goes through the tdr listener.
            // This gives BinaryRecord mode, where the lower-case .tdr file opened through the file
            // listener gave TdrOnly.
            string fileName = Path.Combine(mFolder, "LOG.TDR");
            File.WriteAllBytes(fileName, ModelTests.CaseRecords().SelectMany(r => r).ToArray());

            mOpenTdr(fileName);

            Assert.Equal(3, mData.GetRecordList().Count);
            Assert.Equal(TdrProperties.ProcessingModeEnum.BinaryRecord, mView.Object.DataRecordMode);
            Assert.Equal(mFolder, mModel.LastTdrFolder);
        }
    }
}
