/*
 * Checks Zimu's session string and runs Zimu through Window.Run on device 0 with each provider,
 * and on device 1, where no input device is found. Window.Run collects reports until the given
 * predicate holds, so each predicate sets how much is gathered.
 */
using System.Collections.Generic;
using Xunit;
using ZimuBLL;

namespace ZimuTests
{
    /// <summary>
    /// The spoken wav that the stand-in microphone plays says "hello world".
    /// </summary>
    public class ZimuTests
    {
        [Fact]
        public void SessionStringCarriesEndTimeAndSpeexLevel()
        {
            Zimu zimu = new Zimu { endTime = 1500, speex = 5 };
            string session = zimu.getSessionStr();
            // The speex level follows the codec after a semicolon, and endTime becomes the speech
            // tail.
            Assert.Contains("aue=speex-wb;5 ,", session);
            Assert.Contains("vad_speech_tail = 1500,", session);
        }

        [Theory]
        [InlineData(false, "")]
        [InlineData(true, "[zh-CHS] ")]
        public void IFlyTekReportsTheSegmentThenEnd(bool isEToC, string mark)
        {
            Zimu zimu = new Zimu { serviceProvider = (int)ServiceProvider.IFlyTek, isEToC = isEToC };
            // IFlyTek finishes with "[end]", so the segment is the report before it; with isEToC
            // it begins "[zh-CHS] ".
            List<string> reports = Window.Run(zimu, 0, r => r.Contains("[end]"));
            Assert.Equal("[end]", reports[reports.Count - 1]);
            Assert.StartsWith(mark, reports[reports.Count - 2]);
            Assert.Contains("world", reports[reports.Count - 2]);
        }

        [Theory]
        [InlineData(ServiceProvider.Baidu)]
        [InlineData(ServiceProvider.AISound)]
        public void ProviderReportsTheSegment(ServiceProvider provider)
        {
            Zimu zimu = new Zimu { serviceProvider = (int)provider };
            List<string> reports = Window.Run(zimu, 0, r => r.Count > 0);
            Assert.Single(reports);
            Assert.Contains("world", reports[0]);
            // One segment was sent, so UseTimes rose once.
            Assert.Equal(1, zimu.voiceCheck.UseTimes);
        }

        [Fact]
        public void MissingDeviceIsReported()
        {
            List<string> reports = Window.Run(new Zimu(), 1, r => r.Count > 0);
            Assert.Equal(new[] { "error: 未检测到语音输入设备！" }, reports);
        }
    }
}
