/*
 * Records microphone audio with NAudio at 16 kHz, 16-bit, mono and turns it into text through one
 * of three back ends, chosen by serviceProvider. NAudio's DataAvailable callback computes a volume
 * figure, uses canStart as a gate, and passes each buffer to the chosen back end's receive method.
 * A background thread started by start calls the matching recognize method about every 300 ms
 * until stop clears isstart. The IFlyTek path streams audio into a msc.dll session and collects
 * results once the endpoint status closes a segment. The Baidu and UscASR paths collect bytes in
 * locked lists and submit them whole after a pause. Results, converted to traditional Chinese when
 * asked, go out through ReportCallback, and errors go out through errorEvent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.Runtime.ExceptionServices;
using NAudio.Wave;
using CalabashTools;
using Microsoft.VisualBasic;

namespace ZimuBLL
{
    public class Zimu
    {
        delegate void dltSpeek(string inFile, string outfile = null);
        public delegate void ReportDelegate(string text);
        public delegate void errorDelegate(string message);
        public const string DLL_FILE_NAME = "msc.dll";

        private const int BUFFER_NUM = 20480;
        /// <summary>
        /// start uses this as the end time when it is given a value of zero or less. StateCheck
        /// also pauses this many milliseconds after a failed pass.
        /// </summary>
        private const int waitTime = 1000;

        /// <summary>
        /// In milliseconds. OnBaiduDataRecognize uses it as the quiet gap that closes an utterance,
        /// and getSessionStr puts it in placeholder {0} of sessionStr.
        /// </summary>
        public int endTime = 1000;
        /// <summary>
        /// getSessionStr puts this value in placeholder {1} of sessionStr.
        /// </summary>
        public int speex = 7;
        /// <summary>
        /// OnDataAvailable and StateCheck both branch on this value. Any value other than the three
        /// handled providers makes both of them do nothing.
        /// </summary>
        public int serviceProvider = (int)ServiceProvider.Baidu;
        /// <summary>
        /// After each IFlyTek segment, canStart becomes !autoStop. With true, no audio is written
        /// again until one buffer's volume rises above 3.5.
        /// </summary>
        public bool autoStop = true;
        /// <summary>
        /// Holds 2 while start runs and 1 once recording and the checking thread are running; stop
        /// sets 3 and then 0. This class only writes the field.
        /// </summary>
        public int state = 0;
        public int language = 0;
        /// <summary>
        /// When true, the IFlyTek text is posted to a web translation form and replaced by the text
        /// in the page's result textarea.
        /// </summary>
        public bool isEToC = false;
        /// <summary>
        /// Set by a loud buffer so that the quieter buffers after it join the same Baidu utterance.
        /// OnBaiduDataRecognize clears it when it takes the audio.
        /// </summary>
        public bool isVoicing = false;
        /// <summary>
        /// This class never creates it. It must be assigned before the Baidu or Usc paths run,
        /// because both add to its UseTimes.
        /// </summary>
        public VoiceCheckBLL voiceCheck;

        /// <summary>
        /// QISRAudioWrite updates this through a ref argument. OnIFlyDataReceive chooses its write
        /// mode from it, and OnIFlyDataRecognize acts on AFTER_SPEECH, TIMEOUT, ERROR or
        /// MAX_SPEECH.
        /// </summary>
        public enum EpStatus
        {
            ISR_EP_NULL = -1,
            ISR_EP_LOOKING_FOR_SPEECH = 0,
            ISR_EP_IN_SPEECH = 1,
            ISR_EP_AFTER_SPEECH = 3,
            ISR_EP_TIMEOUT = 4,
            ISR_EP_ERROR = 5,
            ISR_EP_MAX_SPEECH = 6
        };

        /// <summary>
        /// OnIFlyDataRecognize keeps polling for results until this reaches
        /// ISR_REC_STATUS_SPEECH_COMPLETE.
        /// </summary>
        public enum RecogStatus
        {
            ISR_REC_NULL = -1,
            ISR_REC_STATUS_SUCCESS = 0,
            ISR_REC_STATUS_NO_MATCH = 1,
            ISR_REC_STATUS_INCOMPLETE = 2,
            ISR_REC_STATUS_NON_SPEECH_DETECTED = 3,
            ISR_REC_STATUS_SPEECH_DETECTED = 4,
            ISR_REC_STATUS_SPEECH_COMPLETE = 5,
            ISR_REC_STATUS_MAX_CPU_TIME = 6,
            ISR_REC_STATUS_MAX_SPEECH = 7,
            ISR_REC_STATUS_STOPPED = 8,
            ISR_REC_STATUS_REJECTED = 9,
            ISR_REC_STATUS_NO_SPEECH_FOUND = 10
        };

        /// <summary>
        /// This class uses only FIRST, CONTINUE and LAST: the first write of a session, the writes
        /// after it, and the empty final write.
        /// </summary>
        public enum AudioStatus
        {
            ISR_AUDIO_SAMPLE_INIT = 0,
            ISR_AUDIO_SAMPLE_FIRST = 1,
            ISR_AUDIO_SAMPLE_CONTINUE = 2,
            ISR_AUDIO_SAMPLE_LAST = 4,
            ISR_AUDIO_SAMPLE_SUPPRESSED = 8,
            ISR_AUDIO_SAMPLE_LOST = 16,
            ISR_AUDIO_SAMPLE_NEW_CHUNK = 32,
            ISR_AUDIO_SAMPLE_END_CHUNK = 64,
            ISR_AUDIO_SAMPLE_VALIDBITS = 127,
        };

        //属性
        private string sessionStr = Encrypt.TEXT("sub = iat, domain = iat, language = zh_ch, accent = mandarin, sample_rate = 16000, aue=speex-wb;{1} ,vad_speech_tail = {0},result_type = plain, result_encoding = gb2312");
        /// <summary>
        /// MSPLogin receives this as its configs argument on every reset.
        /// </summary>
        private string loginStr = Encrypt.TEXT("appid = YOUR_APPID, work_dir = .");
        private List<IntPtr> audiolist = new List<IntPtr>();

        /// <summary>
        /// The capture callback writes these through QISRAudioWrite, and the StateCheck thread
        /// reads them. After each segment they are set back to NULL, so the next buffer goes in as
        /// a FIRST write.
        /// </summary>
        private EpStatus Ep_status = EpStatus.ISR_EP_NULL;
        private RecogStatus Rec_status = RecogStatus.ISR_REC_NULL;

        //百度语音识别
        private BaiduASR baiduASR = new BaiduASR();
        /// <summary>
        /// The capture callback fills this list and the StateCheck thread empties it; both lock on
        /// the list itself.
        /// </summary>
        private List<byte> baiduByteList = new List<byte>();
        /// <summary>
        /// Time of the last loud buffer and of the last quiet buffer. A submission needs the quiet
        /// time to be at least endTime later than the loud time.
        /// </summary>
        private long highVolumeReceiveTime = DateTimeBLL.CurrentMillisStamp();
        private long lowVolumeReceiveTime = DateTimeBLL.CurrentMillisStamp();
        //灵云语音识别
        private UscASR uscASR = new UscASR();
        /// <summary>
        /// Every Usc buffer let through by canStart is added here, under a lock on the list.
        /// </summary>
        private List<byte> uscByteList = new List<byte>();
        /// <summary>
        /// Time of the last added buffer. Audio is submitted only after 1000 ms pass without a new
        /// one.
        /// </summary>
        private long uscDataReceiveTime = DateTimeBLL.CurrentMillisStamp();

        [DllImport(DLL_FILE_NAME)]//用户登录
        public static extern int MSPLogin(string username, string password, string configs);

        [DllImport(DLL_FILE_NAME)]//用户登出
        public static extern int MSPLogout();

        /// <summary>
        /// The returned pointer is the session id as a null-terminated string, which Ptr2Str reads.
        /// The error code comes back through errorCode.
        /// </summary>
        [DllImport(DLL_FILE_NAME)]//开始一次语音识别
        public static extern IntPtr QISRSessionBegin(string grammarList, string _params, ref int errorCode);

        [DllImport(DLL_FILE_NAME)]//写入本次识别的音频。请在调用 QISRSessionBegin 之后调用
        public static extern int QISRAudioWrite(string sessionID,            //in,语音识别的会话句柄。
            IntPtr waveData,        //in,识别的数据；
            uint waveLen,           //in,识别数据的长度；
            AudioStatus audioStatus,//in,音频数据写入状态
            ref EpStatus epStatus,  //ou,端上检出点状态
            ref RecogStatus recogStatus);// out,识别器状态

        [DllImport(DLL_FILE_NAME)]//获取听写结果。需要在 QISRSessionBegin 之后，并且 QISRSessionEnd 之前调用，直到该函数返回MSP_REC_STATUS_COMPLETE的时候为止。
        public static extern IntPtr QISRGetResult(string sessionID,              //in,语音识别的会话ID；
            ref RecogStatus rsltStatus,            //in,识别状态；
            int waitTime,                          //in,请求等待时间；
            ref int errorCode);                       // out,错误码

        [DllImport(DLL_FILE_NAME)]//结束一次语音识别会话，需要在调用QISRSessionBegin之后调用，以释放相应资源
        public static extern int QISRSessionEnd(string sessionID,     //in,语音识别的会话句柄。
            string hints);       //in,结束原因描述，仅保存，无实际作用；

        [DllImport(DLL_FILE_NAME)]//获取引擎识别的语言功能参数，多是系统相关。
        public static extern int QISRGetParam(string sessionID,      //in,语音识别的会话ID；
            string paramName,      //in,参数名；
            string paramValue,     //in,参数值；
            ref uint valueLen);        //in/out,参数值所在缓冲区长度（如传入缓存的大小，返回参数值的长度）

        [DllImport(DLL_FILE_NAME)]//反初始化MSC。当程序结束时，可用该函数来释放msc所申请的资源，以防止内存泄漏。
        public static extern int QISRFini();

        //事件
        public event EventHandler ISREnd;
        /// <summary>
        /// error() calls this from start, from the capture callback and from the StateCheck thread.
        /// </summary>
        public errorDelegate errorEvent;
        //变量
        public NAudio.Wave.WaveIn wavein;
        /// <summary>
        /// The clamp in OnDataAvailable keeps this between 50/15 and 1500/15, that is about 3.33 to
        /// 100.
        /// </summary>
        public float volume;
        public bool voice_flag = false;//开始语音识别标识
        bool getresult_timeout = false;//获取结果超时
        /// <summary>
        /// Set while OnIFlyDataRecognize collects results. During that time OnIFlyDataReceive drops
        /// incoming audio.
        /// </summary>
        private bool rsl_getting = false;//正在获取结果
        Thread statecheck;
        string sess_id, sess_param;
        /// <summary>
        /// Passed as the length of every QISRAudioWrite that carries audio.
        /// </summary>
        private uint bytelength;
        /// <summary>
        /// While true, StateCheck keeps looping and OnDataAvailable accepts buffers; stop clears
        /// it.
        /// </summary>
        private bool isstart;
        /// <summary>
        /// Buffers are dropped until one buffer's volume rises above 3.5; after that the flag stays
        /// true. On the IFlyTek path it is reset after each segment.
        /// </summary>
        private bool canStart = false;
        /// <summary>
        /// 简转繁
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ToTChinese(string str)
        {
            // Uses the Visual Basic StrConv traditional-Chinese conversion with locale id 0.
            return Microsoft.VisualBasic.Strings.StrConv(str, VbStrConv.TraditionalChinese, 0);
        }

        public string getSessionStr()
        {
            // With the default field values, this fills in 1000 and 7.
            return string.Format(sessionStr, endTime, speex);
        }

        /// <summary>
        /// 读取以0结尾的字符串
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static string Ptr2Str(IntPtr p)
        {
            // Reads one byte at a time up to the first zero and decodes the bytes with the system
            // default code page. p must not be null, and a pointer to a zero byte gives "".
            List<byte> bytes = new List<byte>();
            while (Marshal.ReadByte(p) != 0)
            {
                bytes.Add(Marshal.ReadByte(p));
                p += 1;
            }
            return Encoding.Default.GetString(bytes.ToArray());
        }

        /// <summary>
        /// 错误事件
        /// </summary>
        /// <param name="message"></param>
        private void error(string message)
        {
            if (errorEvent != null)
            {
                errorEvent(message);
            }
        }

        /// <summary>
        /// 开始音量检测
        /// </summary>
        public bool vol_start()
        {
            // Any failure to start recording is reported through errorEvent and returns false.
            // NAudio's missing-device message is replaced with a fixed message.
            try
            {
                wavein.StartRecording();
            }
            catch (Exception error)
            {
                if (error.Message == "BadDeviceId calling waveInOpen")
                {
                    this.error("未检测到语音输入设备！");
                }
                else
                {
                    this.error(error.Message);
                }
                return false;
            }
            return true;
        }

        public void vol_stop()
        {
            wavein.StopRecording();
        }

        /// <summary>
        /// 开始语音识别
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void start(int deviceNumber, int endTime)
        {
            // A negative device number becomes 0, and an endTime of 0 or less becomes 1000. The
            // order matters: the new WaveIn is configured and subscribed before recording starts,
            // and reset logs in and opens the first session before the checking thread starts. If
            // recording cannot start, start returns with state still at 2 and no thread running.
            try
            {
                if (deviceNumber < 0)
                    deviceNumber = 0;
                if (endTime <= 0)
                    endTime = waitTime;
                this.endTime = endTime;
                state = 2;
                isstart = true;
                int rate = 16000;
                int bits = 16;
                int channels = 1;
                WaveFormat waveFormat = new WaveFormat(rate, bits, channels);
                if (wavein != null) { wavein.Dispose(); }
                wavein = new WaveIn();
                wavein.DeviceNumber = deviceNumber;
                wavein.WaveFormat = waveFormat;
                wavein.BufferMilliseconds = 50;
                wavein.DataAvailable += OnDataAvailable;
                // Bytes in one 50 ms buffer: 16000 × 2 × 0.05 = 1600.
                bytelength = (uint)(rate * (bits / 8) * (wavein.BufferMilliseconds / 1000f));
                if (!vol_start())
                {
                    return;
                }
                // The return value of reset is ignored, so recording and the checking thread go on
                // even if login or session begin failed; those failures go to errorEvent.
                reset();
                voice_flag = true;
                statecheck = new Thread(StateCheck);
                statecheck.IsBackground = true;
                // A background thread, so it does not keep the process running. It exits once stop
                // clears isstart.
                statecheck.Start();
                state = 1;//正在说话
            }
            catch (Exception ex)
            {
                error(ex.Message);
            }
        }

        /// <summary>
        /// MSC重新登录,创建新的会话
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private bool reset()
        {
            // Logs out, logs in again and begins a new dictation session, storing its id in
            // sess_id. start calls it, and so does OnIFlyDataRecognize after each segment. It
            // returns false when the login or session-begin code is not zero.
            int ret = 0;
            try
            {
                ret = MSPLogout();//退出登录
            }
            catch (Exception)
            {
                error(string.Format(Encrypt.TEXT("【QISRFini() ERROR:】"), ret));
            }
            ret = MSPLogin("", "", loginStr);//登录
            if (ret != 0)
            {
                error(string.Format(Encrypt.TEXT("错误代码,{0}"), ret));//登录失败
                return false;
            }
            IntPtr _str = QISRSessionBegin(String.Empty, getSessionStr(), ref ret); //听写不需要语法，第一个参数为NULL
            if (ret != 0)
            {
                error(string.Format(Encrypt.TEXT("错误代码,{0}"), ret));//听写初始化失败
                return false;
            }
            if (ret == 0)
            {
                sess_id = Ptr2Str(_str);//保存Session_ID
            }
            else
            {
                error(string.Format(Encrypt.TEXT("错误代码,{0}"), ret));//听写初始化失败
                return false;
            }

            return true;
        }

        /// <summary>
        /// 状态监视
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void StateCheck()
        {
            try
            {
                // A normal pass sleeps 300 ms. A pass that throws is reported and followed by a
                // 1000 ms pause, and then the loop continues.
                while (isstart)
                {
                    try
                    {
                        if (serviceProvider == (int)ServiceProvider.IFlyTek)
                        {
                            OnIFlyDataRecognize();
                        }
                        else if (serviceProvider == (int)ServiceProvider.Baidu)
                        {
                            OnBaiduDataRecognize();
                        }
                        else if (serviceProvider == (int)ServiceProvider.AISound)
                        {
                            OnUscDataRecognize();
                        }
                        Thread.Sleep(300);
                    }
                    catch (Exception ex)
                    {
                        error(ex.Message);
                        Thread.Sleep(waitTime);// 线程暂停 waitTime ms
                    }
                }
            }
            catch (Exception ex)
            {
                error(ex.Message);
            }
        }

        /// <summary>
        /// Runs on NAudio's capture callback. For volume, only the first 8 bytes of e.Buffer are
        /// read, as one Int64 in machine byte order, and divided by 2^50 in long arithmetic. The
        /// quotient is clamped to 50..1500 and divided by 15. Example: a quotient of 300 gives
        /// volume 20 and sets canStart; a quotient of 10 is clamped to 50, gives 3.33, and the
        /// buffer is dropped.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void OnDataAvailable(object sender, WaveInEventArgs e)
        {
            if (!isstart)
            {
                return;
            }
            try
            {
                //计算录音音量
                long datasize = BitConverter.ToInt64(e.Buffer, 0);
                long maxdata = (long)Math.Pow(2, 50);
                float vol = Math.Abs(datasize / maxdata);
                if (vol > 1500) { vol = 1500; }
                if (vol < 50) { vol = 50; }
                volume = vol / 15;
                if (volume > 3.5) { canStart = true; }
                if (!canStart) { return; }

                if (serviceProvider == (int)ServiceProvider.IFlyTek)
                {
                    OnIFlyDataReceive(e);
                }
                else if (serviceProvider == (int)ServiceProvider.Baidu)
                {
                    OnBaiduDataReceive(e);
                }
                else if (serviceProvider == (int)ServiceProvider.AISound)
                {
                    OnUscDataReceive(e);
                }
            }
            catch (Exception ex)
            {
                error(ex.Message);
            }
        }

        /// <summary>
        /// Copies the recorded bytes to unmanaged memory for the native call and frees that memory
        /// at the end. After a reset the first write is FIRST. Writes while looking for speech or
        /// in speech are CONTINUE. In any other endpoint state, or while rsl_getting is set, the
        /// buffer is dropped.
        /// </summary>
        private void OnIFlyDataReceive(WaveInEventArgs e)
        {
            int ret = -1;
            IntPtr releaseptr = Marshal.AllocHGlobal(e.BytesRecorded);
            Marshal.Copy(e.Buffer, 0, releaseptr, e.BytesRecorded);

            if (Ep_status == EpStatus.ISR_EP_NULL && !rsl_getting)
            {
                ret = QISRAudioWrite(sess_id, releaseptr, bytelength, AudioStatus.ISR_AUDIO_SAMPLE_FIRST, ref Ep_status, ref Rec_status);
            }
            //正常写入
            else if (Ep_status == EpStatus.ISR_EP_LOOKING_FOR_SPEECH && !rsl_getting)
            {
                ret = QISRAudioWrite(sess_id, releaseptr, bytelength, AudioStatus.ISR_AUDIO_SAMPLE_CONTINUE, ref Ep_status, ref Rec_status);
                if (ret != 0)
                {
                    error(string.Format(Encrypt.TEXT("【<-ERROR->:QISRAudioWrite】:  ret:{0}"), ret));
                }
            }
            else if (Ep_status == EpStatus.ISR_EP_IN_SPEECH && !rsl_getting)
            {
                ret = QISRAudioWrite(sess_id, releaseptr, bytelength, AudioStatus.ISR_AUDIO_SAMPLE_CONTINUE, ref Ep_status, ref Rec_status);
                if (ret != 0)
                {
                    error(string.Format(Encrypt.TEXT("【<-ERROR->:QISRAudioWrite】:  ret:{0}"), ret));
                }
            }
            Marshal.FreeHGlobal(releaseptr);
        }

        private void OnIFlyDataRecognize()
        {
            // Runs only after the endpoint detector reports end of speech, timeout, an error or
            // maximum speech. rsl_getting stops the capture side from writing while results are
            // collected.
            if (Ep_status == EpStatus.ISR_EP_AFTER_SPEECH
                || Ep_status == EpStatus.ISR_EP_TIMEOUT
                || Ep_status == EpStatus.ISR_EP_ERROR
                || Ep_status == EpStatus.ISR_EP_MAX_SPEECH)//如果说话已结束
            {
                Console.WriteLine(Encrypt.TEXT("【【") + Ep_status + Encrypt.TEXT("】】"));
                rsl_getting = true;
                int ret = -1;
                // The last write, with no audio, tells the recognizer that the segment is complete.
                QISRAudioWrite(sess_id, IntPtr.Zero, 0, AudioStatus.ISR_AUDIO_SAMPLE_LAST, ref Ep_status, ref Rec_status);
                // Counts empty polls. The loop ends on the 21st empty poll; each empty poll is
                // followed by about 300 ms of sleep, so it gives up after roughly 6 seconds.
                int interval = 0;//时间间隔
                String _value = "";
                while (Rec_status != RecogStatus.ISR_REC_STATUS_SPEECH_COMPLETE)//如果识别未完成
                {
                    // Each non-empty partial result is appended to _value. A non-zero error code
                    // is reported and ends the loop.
                    IntPtr _str = QISRGetResult(sess_id, ref Rec_status, 0, ref ret);//不断获取结果
                    if (ret == 0)
                    {
                        if (_str != IntPtr.Zero)
                        {
                            string Str = "";
                            try
                            {
                                Str = Ptr2Str(_str);
                                _value = _value + Str;
                                Console.WriteLine(Encrypt.TEXT("Temp Result: ") + Str);
                            }
                            catch (Exception)
                            {
                                interval = 30;
                                break;
                            }
                        }
                        else
                        {
                            interval++;
                            Thread.Sleep(200);//获取结果太频繁,导致中间结果为空,故增加间隔
                            // The callback gets a marker text on every empty poll.
                            report(Encrypt.TEXT("[dealwith]"));
                            Console.Write(string.Format(Encrypt.TEXT("【Try {0} Times】"), interval));
                            if (interval > 20)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        error(string.Format(Encrypt.TEXT("<-ERROR->:  ret:{0} rec_state{1}"), ret, Rec_status));
                        interval = 30;
                        break;
                    }
                    Thread.Sleep(100);
                }

                // Text that is empty or only a full stop is not reported. The end marker below is
                // sent in every case.
                if (!string.IsNullOrEmpty(_value) && _value != Encrypt.TEXT("。"))
                {
                    if (isEToC)
                    {
                        try
                        {
                            // Keeps the text between the result textarea's opening tag and the
                            // next </textarea>. If the markup is not found or the request throws,
                            // _value keeps the recognized text.
                            string data = Common.HttpPost("http://www.dreye.com.cn/trans/", string.Format("t_value={0}&from=en&to=zh-CHS&sbt=翻译&t_r=%EF%BB%BF测试", _value));
                            if (data.IndexOf("<textarea name=\"t_r\" id=\"t_r_id\" class=\"transtext\">") > 0)
                            {
                                data = data.Substring(data.IndexOf("<textarea name=\"t_r\" id=\"t_r_id\" class=\"transtext\">") + "<textarea name=\"t_r\" id=\"t_r_id\" class=\"transtext\">".Length);
                                if (data.IndexOf("</textarea>") > 0)
                                {
                                    data = data.Substring(0, data.IndexOf("</textarea>"));
                                    _value = data.Trim();
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                    // The traditional-Chinese conversion runs after any translation.
                    if (language == (int)Language.TraditionalChinese)
                    {
                        _value = ToTChinese(_value);
                    }
                    report(_value);
                }
                report(Encrypt.TEXT("[end]"));

                try
                {
                    Console.WriteLine(Encrypt.TEXT("Ending..."));
                    ret = QISRSessionEnd(sess_id, String.Empty);//关闭会话
                    Console.WriteLine(Encrypt.TEXT("Ended!"));
                }
                catch (Exception)
                {
                    error(string.Format(Encrypt.TEXT("【QISRSessionEnd() ERROR:】"), ret));
                    ret = -1;
                }

                //重新开启QISR,避免录音器长时间线程中断
                reset();

                // These three fields are cleared only after reset has opened a new session, so the
                // next capture buffer starts that session with a FIRST write.
                Ep_status = EpStatus.ISR_EP_NULL;//开始点状态
                Rec_status = RecogStatus.ISR_REC_NULL;//识别状态
                rsl_getting = false;
                canStart = !autoStop;
            }
        }

        /// <summary>
        /// A volume above 35 (a quotient above 525) counts as speech: the buffer is appended and
        /// highVolumeReceiveTime is updated. A quieter buffer is appended only after speech has
        /// begun, and it updates lowVolumeReceiveTime.
        /// </summary>
        private void OnBaiduDataReceive(WaveInEventArgs e)
        {
            if (volume > 35)
            {
                Console.WriteLine("high e.BytesRecorded:{0} volume:{1}", e.BytesRecorded, volume);
                isVoicing = true;
                lock (baiduByteList) { baiduByteList.AddRange(e.Buffer); }
                highVolumeReceiveTime = DateTimeBLL.CurrentMillisStamp();
            }
            else if (isVoicing)
            {
                Console.WriteLine("low e.BytesRecorded:{0} volume:{1}", e.BytesRecorded, volume);
                lock (baiduByteList) { baiduByteList.AddRange(e.Buffer); }
                lowVolumeReceiveTime = DateTimeBLL.CurrentMillisStamp();
            }
        }

        private void OnBaiduDataRecognize()
        {
            if (baiduByteList == null || baiduByteList.Count == 0)
            {
                return;
            }
            // Example with endTime 1000: a loud buffer at t=5000 and a quiet one at t=5800 means
            // waiting; a quiet one at t=6050 triggers a submission. Each new loud buffer raises
            // highVolumeReceiveTime and starts the wait over.
            if (lowVolumeReceiveTime - highVolumeReceiveTime < endTime)
            {
                return;
            }
            isVoicing = false;

            // Counted before the request, so a submission that returns nothing is still counted.
            voiceCheck.UseTimes += 1;

            byte[] buffer;
            lock (baiduByteList)
            {
                // Copying and clearing under the lock means audio that arrives during the request
                // starts a new utterance.
                buffer = baiduByteList.ToArray();
                Console.WriteLine("buffer.Length:{0}", buffer.Length);
                baiduByteList.Clear();
            }
            string result = baiduASR.AsrData(buffer);
            if (string.IsNullOrEmpty(result))
            {
                return;
            }
            // Full stops become spaces before trimming. The <-ERROR-> test then separates messages
            // from recognized text.
            result = result.Replace('。', ' ').Trim();
            Console.WriteLine("Baidu Asr Result:{0}", result);
            if (result.StartsWith("<-ERROR->"))
            {
                error(result);
                return;
            }
            if (language == (int)Language.TraditionalChinese)
            {
                result = ToTChinese(result);
            }
            report(result);
        }

        private void OnUscDataReceive(WaveInEventArgs e)
        {
            lock (uscByteList) { uscByteList.AddRange(e.Buffer); }
            uscDataReceiveTime = DateTimeBLL.CurrentMillisStamp();
        }

        private void OnUscDataRecognize()
        {
            if (uscByteList == null || uscByteList.Count == 0)
            {
                return;
            }
            // Submits only after 1000 ms have passed since the last added buffer.
            if (DateTimeBLL.CurrentMillisStamp() - uscDataReceiveTime < 1000)
            {
                return;
            }

            voiceCheck.UseTimes += 1;

            byte[] buffer;
            lock (uscByteList)
            {
                buffer = uscByteList.ToArray();
                uscByteList.Clear();
            }
            string result = uscASR.AsrData(buffer);
            if (string.IsNullOrEmpty(result))
            {
                return;
            }
            // Question marks become spaces. A trailing 239 191 189, the UTF-8 bytes of U+FFFD, is
            // cut off. Example: "你好" followed by U+FFFD encodes to 9 bytes, and only the first 6
            // are decoded back.
            result = result.Replace('?', ' ').Trim();
            byte[] resultBytes = UTF8Encoding.UTF8.GetBytes(result);
            if (resultBytes.Length >= 3)
            {
                int btLength = resultBytes.Length;
                if (resultBytes[btLength - 3] == 239
                    && resultBytes[btLength - 2] == 191
                    && resultBytes[btLength - 1] == 189)
                {
                    result = UTF8Encoding.UTF8.GetString(resultBytes, 0, btLength - 3);
                }
            }
            Console.WriteLine("Usc Asr Result:{0} Length:{1}", result, result.Length);
            if (result.StartsWith("<-ERROR->"))
            {
                error(result);
                return;
            }
            if (language == (int)Language.TraditionalChinese)
            {
                result = ToTChinese(result);
            }
            report(result);
        }

        /// <summary>
        /// 结束语音识别
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void stop()
        {
            // isstart is cleared before recording stops, so late callbacks are ignored and
            // StateCheck leaves its loop. If anything here throws, state stays at 3.
            try
            {
                state = 3;
                isstart = false;
                vol_stop();
                MSPLogout();//退出登录
                state = 0;
            }
            catch (Exception ex)
            {
                error(ex.Message);
            }
        }
        private void report(string text)
        {
            if (ReportCallback != null) { ReportCallback(text); }
        }

        /// <summary>
        /// Receives recognized text and the IFlyTek marker texts. It is called on the StateCheck
        /// thread.
        /// </summary>
        public ReportDelegate ReportCallback;
    }
}
