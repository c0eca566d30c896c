using System;
using System.IO;
using IxneVex.Model;
using Xunit;

// Every test here uses Common's one temporary folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxneVex.Tests
{
    public class BIOSTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each instance gets its own folder
        /// and no two tests share capsule files.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "IxneVexTests-" + Guid.NewGuid().ToString("N"));

        public BIOSTests()
        {
            Directory.CreateDirectory(dir);
            // Needed before any BIOS call, since every tool path that RunTool starts lies in
            // Common.strTempDirectory.
            Common.UnPackFilesToTemp();
        }

        public void Dispose()
        {
            Common.DeleteToolAndLibFile();
            Directory.Delete(dir, true);
        }

        string Capsule(string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        const string Good = "ModelName=BRV-SB1\nVersion=0601\nReleaseDate=03/14/2024\nSystemFlag=6\n";

        [Fact]
        public void StartUpUnpacksTheToolsAndCloseRemovesThem()
        {
            Assert.True(File.Exists(Common.strServerMBUpdaterExe));
            Assert.True(File.Exists(Common.strInstDrv));
            Assert.True(File.Exists(Common.strChangeLogo));

            Common.DeleteToolAndLibFile();
            // The whole temporary folder goes, not just the three tools.
            Assert.False(Directory.Exists(Common.strTempDirectory));
        }

        [Fact]
        public void LoadingAGoodCapsuleGivesItsFieldsAndStatusZero()
        {
            var info = new BIOS.BIOSInfo();
            Assert.True(BIOS.getBiosInfoServerMBUpdater(Capsule("good.cap", Good), ref info));
            Assert.Equal(0u, info.CheckStatus);
            Assert.Equal("BRV-SB1", info.ModelName);
            Assert.Equal("0601", info.Version);
            Assert.Equal("03/14/2024", info.ReleaseDate);
            Assert.Equal(6, info.SystemFlag);
            // The check runs on a copy in the temporary folder that keeps the capsule's file name.
            Assert.True(File.Exists(Common.strTempDirectory + @"\good.cap"));
        }

        [Fact]
        public void LoadingAMalformedCapsuleGivesItsStatusAndMessage()
        {
            var info = new BIOS.BIOSInfo();
            Assert.True(BIOS.getBiosInfoServerMBUpdater(Capsule("bad.cap", "ModelName=BRV-SB1\nSystemFlag=x\n"), ref info));
            Assert.Equal(2u, info.CheckStatus);
            Assert.Equal("The BIOS file is not a valid capsule.", BIOS.GetWinFlashReturnMessage(info.CheckStatus));
            // 9999 is no tool code, so it falls to the default case.
            Assert.Equal("Unknown error.", BIOS.GetWinFlashReturnMessage(9999));
        }

        [Fact]
        public void FlashingAGoodCapsuleReturnsZero()
        {
            Assert.Equal(0u, BIOS.BIOSFlash_ServerMBUpdater(Capsule("good.cap", Good)));
        }

        [Fact]
        public void WithoutTheUnpackedToolsTheCheckFailsAndTheFlashGives9999()
        {
            string path = Capsule("good.cap", Good);
            // File.Copy into the removed temporary folder throws, so the check returns false.
            // Starting the missing ServerMBUpdater throws as well, so the flash gives 9999.
            Common.DeleteToolAndLibFile();

            var info = new BIOS.BIOSInfo();
            Assert.False(BIOS.getBiosInfoServerMBUpdater(path, ref info));
            Assert.Equal(9999u, BIOS.BIOSFlash_ServerMBUpdater(path));
        }

        [Fact]
        public void ChangingTheLogoWritesANewBIOSFileForABmpOnly()
        {
            string rom = Capsule("board.cap", Good);
            string bmp = Capsule("logo.bmp", "BM logo pixels");
            string savePath = "";
            BIOS.ChangeLogo(rom, bmp, ref savePath);
            // The name is the ROM's name plus "_NewLogo" with its extension kept, in the ROM's own
            // folder.
            Assert.Equal(Path.Combine(dir, "board_NewLogo.cap"), savePath);
            Assert.Equal(Good + "BM logo pixels", File.ReadAllText(savePath));

            File.Delete(savePath);
            savePath = "";
            BIOS.ChangeLogo(rom, Capsule("logo.jpg", "JFIF jpeg"), ref savePath);
            Assert.Equal("", savePath);
            Assert.False(File.Exists(Path.Combine(dir, "board_NewLogo.cap")));
        }

        [Fact]
        public void ZipCompressSizeIsTheZipsWholeKilobytes()
        {
            // Random bytes don't compress: the zip is about 1.7 KB, which truncates to 1.
            var bytes = new byte[1600];
            new Random(1).NextBytes(bytes);
            string path = Path.Combine(dir, "logo24.bmp");
            File.WriteAllBytes(path, bytes);

            // Random(1) gives the same bytes on every run, so the zip size can be repeated.
            Assert.Equal(1, Common.GetZipCompressSize(path));
        }
    }
}
