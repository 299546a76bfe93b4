using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZimuBLL.Example
{
    /// <summary>
    /// 字幕窗口: starts Zimu once shown, shows the latest text that it reports and its errors,
    /// prints both, and stops Zimu when closed.
    /// </summary>
    class SubtitleForm : Form
    {
        private Label label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(FontFamily.GenericSansSerif, 24) };

        public SubtitleForm(Zimu zimu, int deviceNumber)
        {
            Text = "Zimu";
            Size = new Size(800, 200);
            Controls.Add(label);
            zimu.ReportCallback = text => Display(text, text != "[dealwith]" && text != "[end]");
            zimu.errorEvent = message => Display(message, true);
            Shown += (sender, e) => zimu.start(deviceNumber, zimu.endTime);
            FormClosed += (sender, e) => zimu.stop();
        }

        // Zimu reports from its monitor thread, so the label is set on the window's thread.
        private void Display(string text, bool onLabel)
        {
            Console.WriteLine(text);
            if (onLabel)
            {
                BeginInvoke((Action)(() => label.Text = text));
            }
        }
    }

    static class Program
    {
        /// <summary>
        /// Arguments, in any order: a provider (IFlyTek, Baidu or AISound), TraditionalChinese,
        /// EToC and a device number. A wav file path instead prints BaiduASR.AsrFile's text.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length == 1 && args[0].EndsWith(".wav"))
            {
                Console.WriteLine(new BaiduASR().AsrFile(args[0]));
                return;
            }
            Zimu zimu = new Zimu { voiceCheck = new VoiceCheckBLL() };
            int deviceNumber = 0;
            foreach (string arg in args)
            {
                int number;
                ServiceProvider provider;
                if (int.TryParse(arg, out number)) { deviceNumber = number; }
                else if (Enum.TryParse(arg, out provider)) { zimu.serviceProvider = (int)provider; }
                else if (arg == "TraditionalChinese") { zimu.language = (int)Language.TraditionalChinese; }
                else if (arg == "EToC") { zimu.isEToC = true; }
            }
            Application.Run(new SubtitleForm(zimu, deviceNumber));
        }
    }
}
