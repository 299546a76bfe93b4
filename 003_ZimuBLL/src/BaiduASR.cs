/*
 * Wraps Baidu speech recognition behind two calls that both return a string. The constructor
 * builds the SDK client, fills a table of service error numbers, and loads or fetches an OAuth
 * access token that is cached in a two-line file. AsrFile reads a file from disk and sends it
 * through the SDK as 16000 Hz wav. AsrData posts raw PCM bytes straight to the HTTP endpoint,
 * sending the cached token and a per-instance GUID. Both paths return the first recognized
 * sentence on success and an empty string for missing or empty input; otherwise they return a
 * message starting with "<-ERROR->", so failures never surface as exceptions.
 */
using Baidu.Aip.Speech;
using CalabashTools;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace ZimuBLL
{
    /// <summary>
    /// 百度语音识别
    /// </summary>
    public class BaiduASR
    {
        //APP_ID 、 API_KEY 、 SECRET_KEY需要开发者进入后台取得
        private string APP_ID = "YOUR_APP_ID";
        private string API_KEY = "YOUR_API_KEY";
        private string SECRET_KEY = "YOUR_SECRET_KEY";

        /// <summary>
        /// An empty string means there is no usable token. Only RecognizeDataFast sends it; the SDK
        /// path uses the keys passed to the client instead.
        /// </summary>
        private string ACCESS_TOKEN = "";

        /// <summary>
        /// Created once per instance in Init and sent as cuid, so every request from one instance
        /// carries the same identifier.
        /// </summary>
        private string guid;

        //百度错误代码
        //参考：https://ai.baidu.com/ai-doc/SPEECH/qk3efdu9n#%E6%9C%8D%E5%8A%A1%E9%94%99%E8%AF%AF%E7%A0%81%E6%8F%8F%E8%BF%B0
        private Dictionary<int, string> errorMessage;


        //百度底层库
        Asr client;

        /// <summary>
        /// 构造函数
        /// </summary>
        public BaiduASR()
        {
            Init();
        }

        /// <summary>
        /// 初始化百度语音识别
        /// </summary>
        private void Init()
        {
            guid = Guid.NewGuid().ToString();
            client = new Asr(APP_ID, API_KEY, SECRET_KEY);
            // This is only the starting value: RecognizeDataNormal sets 120 s before each call,
            // and the client keeps that setting afterwards.
            client.Timeout = 60000;  // 修改超时时间
            InitErrorMessage();
            // The token is loaded last, and InitToken swallows its own exceptions, so a network or
            // file failure leaves ACCESS_TOKEN empty instead of failing construction.
            InitToken();
        }

        /// <summary>
        /// 初始化错误代码
        /// </summary>
        /// <returns></returns>
        private void InitErrorMessage()
        {
            // Keys are the err_no values found in the service's JSON replies. Both recognizers
            // look err_no up here and fall back to a generic unknown-error text for any number not
            // listed. Add throws on a repeated key, so each code may appear only once.
            errorMessage = new Dictionary<int, string>();
            errorMessage.Add(4, "集群超限额");
            errorMessage.Add(14, "IAM鉴权失败，建议用户参照文档自查生成sign的方式是否正确，或换用控制台中ak sk的方式调用");
            errorMessage.Add(17, "每天流量超限额");
            errorMessage.Add(18, "QPS超限额");
            errorMessage.Add(19, "请求总量超限额");
            errorMessage.Add(100, "无效参数");
            errorMessage.Add(110, "Access Token失效");
            errorMessage.Add(111, "Access Token过期");
            errorMessage.Add(3300, "输入参数不正确：请仔细核对文档及参照demo，核对输入参数");
            errorMessage.Add(3301, "音频质量过差：请上传清晰的音频");
            errorMessage.Add(3302, "鉴权失败：token字段校验失败，请用appkey 和 app secret生成，或者QPS超限。");
            errorMessage.Add(3303, "百度服务器后端繁忙：有可能是原始音频质量过差，可以请将api返回结果和原始音频反馈至论坛或者QQ群");
            errorMessage.Add(3304, "用户的请求QPS超限：请降低识别api请求频率 （qps以appId计算，移动端如果共用则累计）");
            errorMessage.Add(3305, "用户的日pv（日请求量）超限：请开通付费，购买调用量资源（账号内所有应用APPID共用调用量限额）");
            errorMessage.Add(3306, "发生未知错误");
            errorMessage.Add(3307, "语音服务器后端识别出错问题：有可能是原始音频质量过差，可以将api返回结果和原始音频反馈至工单、论坛或者QQ群");
            errorMessage.Add(3308, "音频过长：音频时长不超过60s，请将音频时长截取为60s以下，特别是amr格式");
            errorMessage.Add(3309, "音频数据问题：服务端无法将音频转为pcm格式，可能是长度问题，音频格式问题等。 请将输入的音频时长截取为60s以下，并核对下音频的编码，采样率16000，单声道，小端序，16bits。");
            errorMessage.Add(3310, "输入的音频文件过大或len参数过大：文件内容过大，音频时长不能超过60s");
            errorMessage.Add(3311, "采样率rate参数不在选项里：目前rate参数仅支持16000，填写其他值即会有此错误");
            errorMessage.Add(3312, "音频格式format参数不在选项里：目前格式仅仅支持pcm，wav或amr，如填写mp3即会有此错误");
            errorMessage.Add(3313, "语音服务器解析超时：请将api返回结果反馈至工单、论坛或者QQ群");
            errorMessage.Add(3314, "音频长度过短：用户的lan参数小于等于4");
            errorMessage.Add(3315, "语音服务器处理超时：请将api返回结果反馈至工单、论坛或者QQ群");
            errorMessage.Add(3316, "音频转为pcm失败：使用pcm格式，或者确认wav和amr的采样率16000，单声道。 wav是否是pcm编码，小端序，16bits");
        }

        private void InitToken()
        {
            try
            {
                // The path is relative, so the cache sits in the process working directory and is
                // shared by every instance started from there.
                string tokenPath = ".\\token.dat";
                if (FileIO.ExistFile(tokenPath))
                {
                    string[] lines = File.ReadAllLines(tokenPath);
                    if (lines.Length == 2)
                    {
                        long expires_second_stamp = Convert.ToInt32(lines[1]);
                        // The expiry stored is the write-time stamp plus expires_in; for example,
                        // 1000 + 2592000 = 2593000, so the token is reused only while the current
                        // stamp is below 2593000.
                        if (DateTimeBLL.CurrentSecondStamp() < expires_second_stamp) //当前时间小于过期时间
                        {
                            //token还没过期
                            ACCESS_TOKEN = lines[0];
                        }
                    }
                }

                // The network is reached only when the cache was absent, malformed or expired.
                if (ACCESS_TOKEN == "")
                {
                    //1、向授权服务地址https://openapi.baidu.com/oauth/2.0/token发送
                    //请求（推荐用POST），并在URL中带上以下参数：
                    //2、grant_type: 必须参数，固定为“client_credentials”；
                    //3、client_id: 必须参数，应用的API Key；
                    //4、client_secret: 必须参数，应用的Secret Key。
                    string url = string.Format("https://openapi.baidu.com/oauth/2.0/token?grant_type=client_credentials&client_id={0}&client_secret={1}",API_KEY, SECRET_KEY);
                    string getResult = Network.HttpGetConnectToServer(url, 15 * 1000);

                    JObject resultJson = JObject.Parse(getResult);
                    ACCESS_TOKEN = resultJson["access_token"].Value<string>();
                    int expires_in = resultJson["expires_in"].Value<int>(); //token有效期（单位秒）
                    // An absolute expiry is saved rather than expires_in, so a later run can
                    // compare it directly with the current stamp.
                    string[] savedata = new string[] { ACCESS_TOKEN , (DateTimeBLL.CurrentSecondStamp() + expires_in).ToString() };  //有效期
                    File.WriteAllLines(tokenPath, savedata);
                }
            }
            catch (Exception)
            {
                // A failure here can come from an unreadable file, an HTTP error or a missing JSON
                // field. In every case RecognizeDataFast still sends its request, with an empty
                // token parameter.
                ACCESS_TOKEN = "";
            }
        }

        /// <summary>
        /// 语音识别文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public string AsrFile(string filePath)
        {
            // A missing file and empty file content both give "", so a caller cannot tell these
            // cases apart from the result.
            if (FileIO.ExistFile(filePath))
            {
                return RecognizeDataNormal(FileIO.Read(filePath));
            }
            return "";
        }

        /// <summary>
        /// 语音识别数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public string AsrData(byte[] data)
        {
            // Unlike AsrFile, this goes through the hand-built HTTP request and expects raw PCM
            // rather than wav.
            return RecognizeDataFast(data);
        }

        /// <summary>
        /// 语音识别远场数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private string RecognizeDataNormal(byte[] data)
        {
            string text = "";
            if (data == null || data.Length == 0)
            {
                return text;
            }
            else
            {
                try
                {
                    Dictionary<string, object> options = new Dictionary<string, object>
                    {
                        { "dev_pid", 1536 },
                    };

                    // This is set on the shared client before each call, so it also outlasts this
                    // request.
                    client.Timeout = 120000;  //语音识别消耗时间较长，需要设置超时时间

                    var result = client.Recognize(data, "wav", 16000, options);  //近场识别
                    // Success requires the exact text "success." including the period; anything
                    // else is treated as a failure and err_no is read.
                    if (result["err_msg"].Value<string>() == "success.")
                    {
                        // Only the first candidate in the result array is kept.
                        text = result["result"][0].Value<string>();
                    }
                    else
                    {
                        int err_no = result["err_no"].Value<int>();
                        if (errorMessage.ContainsKey(err_no))
                        {
                            text = string.Format("<-ERROR-> [{0}]{1}", err_no, errorMessage[err_no]);
                        }
                        else
                        {
                            text = string.Format("<-ERROR-> [{0}]{1}", err_no, "发生未知错误");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Timeouts, SDK errors and missing JSON fields all end here, so the method
                    // itself never throws.
                    text = string.Format("<-ERROR-> BaiduASR RecognizeDataNormal Occurs Exception:{0}", ex.Message);
                }

                return text;
            }
        }

        /// <summary>
        /// 语音识别短场数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private string RecognizeDataFast(byte[] data)
        {
            string text = "";
            if (data == null || data.Length == 0)
            {
                return text;
            }
            else
            {
                try
                {
                    // Both query values are escaped because the token and GUID text are placed
                    // straight into the URL.
                    string url = string.Format("https://vop.baidu.com/pro_api?dev_pid=80001&cuid={0}&token={1}", Uri.EscapeDataString(guid), Uri.EscapeDataString(ACCESS_TOKEN));
                    var webRequest = WebRequest.Create(url) as HttpWebRequest; // 允许Http协议
                    // The declared format is headerless PCM at 16000 Hz, so the bytes must already
                    // be in that form; a wav header would be sent as audio.
                    webRequest.ContentType = "audio/pcm;rate=16000"; // 音频编码格式
                    // ContentLength must be set before the request stream is opened and must equal
                    // the number of bytes written below.
                    webRequest.ContentLength = data.Length; // 上传大小
                    webRequest.Method = "POST"; // 请求方式
                    webRequest.Accept = "*/*";
                    webRequest.KeepAlive = true;
                    webRequest.UserAgent = @"Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1; .NET CLR 2.0.50727)";
                    webRequest.Timeout = 30 * 1000;

                    // The body is written and its stream closed before GetResponse, which is the
                    // call that completes the request.
                    Stream dataStream = webRequest.GetRequestStream();
                    dataStream.Write(data, 0, data.Length);
                    dataStream.Close();

                    // 获取响应值
                    WebResponse response = webRequest.GetResponse();
                    HttpWebResponse httpWebResponse = response as HttpWebResponse;
                    // The reply is decoded as UTF-8 before being parsed as JSON.
                    StreamReader sr = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
                    string jsonString = sr.ReadToEnd();
                    sr.Close();
                    httpWebResponse.Close();
                    dataStream.Close();

                    JObject result = JObject.Parse(jsonString);
                    if (result["err_msg"].Value<string>() == "success.")
                    {
                        text = result["result"][0].ToString();
                    }
                    else
                    {
                        int err_no = result["err_no"].Value<int>();
                        if (errorMessage.ContainsKey(err_no))
                        {
                            text = string.Format("<-ERROR-> [{0}]{1}", err_no, errorMessage[err_no]);
                        }
                        else
                        {
                            text = string.Format("<-ERROR-> [{0}]{1}", err_no, "发生未知错误");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // GetResponse throws WebException for non-success HTTP statuses, so those end
                    // up here as well as timeouts and parse errors.
                    text = string.Format("<-ERROR-> BaiduASR RecognizeDataFast Occurs Exception:{0}", ex.Message);
                }

                return text;
            }
        }
    }
}
