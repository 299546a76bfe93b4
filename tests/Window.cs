using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZimuBLL;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZimuTests
{
    /// <summary>
    /// Joins Zimu as the subtitle window does: started on a window's thread once it is shown,
    /// stopped when it closes.
    /// </summary>
    static class Window
    {
        /// <summary>
        /// What zimu reports, errors as "error: …", until done holds for them or a minute passes.
        /// </summary>
        public static List<string> Run(Zimu zimu, int deviceNumber, Func<List<string>, bool> done)
        {
            List<string> reports = new List<string>();
            ManualResetEvent finished = new ManualResetEvent(false);
            Action<string> add = text =>
            {
                lock (reports)
                {
                    reports.Add(text);
                    if (done(reports)) { finished.Set(); }
                }
            };
            zimu.voiceCheck = new VoiceCheckBLL();
            zimu.ReportCallback = text => add(text);
            zimu.errorEvent = message => add("error: " + message);
            Form form = new Form();
            Thread thread = new Thread(() =>
            {
                form.Shown += (sender, e) => zimu.start(deviceNumber, zimu.endTime);
                form.FormClosed += (sender, e) => zimu.stop();
                Application.Run(form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            finished.WaitOne(60000);
            form.Invoke((Action)form.Close);
            thread.Join();
            lock (reports) { return new List<string>(reports); }
        }
    }
}
