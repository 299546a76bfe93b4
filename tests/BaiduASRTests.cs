/*
 * Tests BaiduASR's recognition of the wav named by MIC_WAV and how its constructor handles
 * token.dat, which holds a token and its expiry. The constructor and Dispose move the current
 * directory into a new temporary folder and back, so no test sees another's token file.
 */
using System;
using System.IO;
using CalabashTools;
using Xunit;
using ZimuBLL;

namespace ZimuTests
{
    /// <summary>
    /// Each test runs in a folder of its own, where BaiduASR keeps token.dat.
    /// </summary>
    public class BaiduASRTests : IDisposable
    {
        private readonly string home = Environment.CurrentDirectory;
        private readonly string wav = Environment.GetEnvironmentVariable("MIC_WAV");

        public BaiduASRTests()
        {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = home;
        }

        [Fact]
        public void AsrFileRecognisesAWavAndGivesNothingForAMissingFile()
        {
            BaiduASR asr = new BaiduASR();
            Assert.Contains("world", asr.AsrFile(wav));
            Assert.Equal("", asr.AsrFile("missing.wav"));
        }

        [Fact]
        public void UnexpiredCachedTokenIsKept()
        {
            // Line two holds the expiry as a Unix second stamp; adding 600 puts it ten minutes
            // ahead.
            string[] cached = { "cached", (DateTimeBLL.CurrentSecondStamp() + 600).ToString() };
            File.WriteAllLines("token.dat", cached);
            new BaiduASR();
            Assert.Equal(cached, File.ReadAllLines("token.dat"));
        }

        [Theory]
        [InlineData("cached\n1000")]
        [InlineData("not a token file")]
        public void ExpiredOrMalformedTokenFileIsReplaced(string content)
        {
            // A stamp of 1000 seconds after the epoch is long past, and the second case has no
            // expiry line at all.
            File.WriteAllText("token.dat", content);
            new BaiduASR();
            string[] lines = File.ReadAllLines("token.dat");
            Assert.NotEqual("cached", lines[0]);
            Assert.True(long.Parse(lines[1]) > DateTimeBLL.CurrentSecondStamp());
        }

        [Fact]
        public void TokenTheServiceDidNotIssueIsRefused()
        {
            File.WriteAllLines("token.dat", new[] { "never-issued", (DateTimeBLL.CurrentSecondStamp() + 600).ToString() });
            // An unexpired file is used as it is, so the service sees the unissued token and
            // answers with an error.
            Assert.StartsWith("<-ERROR-> [3302]", new BaiduASR().AsrData(new byte[3200]));
        }
    }
}
