/*
 * Sends one complete block of audio to the native recognizer in libusc.dll and returns the
 * recognized text, an empty string, or an error message. The public AsrData passes the bytes to
 * RecognizeData. RecognizeData opens a new service handle for that one call, logs in, sets the
 * key, secret, audio format and field options from the instance fields, and starts the recognizer.
 * It then feeds the whole buffer at once, stops the recognizer and reads the result before
 * releasing the handle. No handle or recognition state is kept between calls.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

/// <summary>
/// 灵云SDK
/// </summary>
namespace ZimuBLL
{
    public class UscASR
    {
        /// <summary>
        /// Only USC_ASR_OK is compared against, and it is converted with Convert.ToInt32 to match
        /// the plain int codes the native calls return.
        /// </summary>
        internal enum StatusUsc
        {
            USC_ASR_OK = 0,
            USC_RECOGNIZER_PARTIAL_RESULT = 2,
            USC_RECOGNIZER_SPEAK_BEGIN = 100,
            USC_RECOGNIZER_SPEAK_END = 101,
        }

        internal enum ErrorCodeUsc
        {
            USC_ASR_NO_HANDLE_INPUT = -91138,
            USC_ASR_INVALID_ID = -91151,
            USC_ASR_INVALID_PARAMETERS = -91152,
            USC_ASR_INVALID_INPUT_DATA = -91157,
        }

        /// <summary>
        /// These int values are what usc_set_option receives as its id argument.
        /// </summary>
        internal enum ParamIdUsc
        {
            USC_OPT_ASR_APP_KEY = 9, //语音开发者密钥。
            USC_OPT_ASRUSER_ID = 14, //用户 ID，用于代应用区分用户，不设置则默认。参数非必需；长度范围 1~64。
            USC_OPT_RECOGNITION_FIELD = 18, //语音解码引擎使用领域，领域参数会提升特定领域识别准确率。
            USC_OPT_LANGUAGE_SELECT = 20, //指定当前识别所使用的语言片段（必须是服务端已经配置好的才能使用）。例如 zh_CN 中文简体。
            USC_OPT_ASR_ENGINE_PARAMETER = 104, //引擎的配置参数，详细的参数解释请参考配置表。
            USC_OPT_NLU_PARAMETER = 201, //自然理解引擎配置参数。
            USC_OPT_USER_SECRET = 204, //语音开发者密钥。
            USC_OPT_INPUT_AUDIO_FORMAT = 1001, //输入的音频格式，支持：opus, silk, speex-wb, pcm16k16bit1ch等
            USC_OPT_PUNCTUATION_ENABLED = 1002, //是否添加标点符号。
            USC_OPT_DECODE_FRAME_SIZE = 1003, //解码的片段大小，取值范围 25 ~ 1500。
            USC_OPT_NOISE_FILTER = 1004, //是否开启静噪过滤。
            USC_OPT_RESULT_FORMAT = 1006, //语音识别结果是否以 Json 格式返回。
            USC_SERVICE_STATUS_SELECT = 1015, //选择登录连接状态通知是否开启。
        }

        /// <summary>
        /// Every entry point uses Cdecl. The service handle is a 64-bit long that
        /// usc_create_service fills through its out parameter and that the other calls take by
        /// value.
        /// </summary>
        [DllImport("libusc.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int usc_create_service(out long handle);

        [DllImport("libusc.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int usc_set_option(long handle, ParamIdUsc id, string value);

        [DllImport("libusc.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int usc_login_service(long handle);

        [DllImport("libusc.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int usc_start_recognizer(long handle);

        [DllImport("libusc.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int usc_feed_buffer(long handle, byte[] buffer, int length);

        /// <summary>
        /// RecognizeData reads the returned pointer as a null-terminated ANSI string.
        /// </summary>
        [DllImport("libusc.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr usc_get_result(long handle);

        [DllImport("libusc.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int usc_stop_recognizer(long handle);

        [DllImport("libusc.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void usc_release_service(long handle);

        /// <summary>
        /// These four fields are read on every RecognizeData call and sent as the key, secret,
        /// input audio format and recognition field options.
        /// </summary>
        private string APP_KEY = "YOUR_APP_KEY";
        private string APP_SECRET = "YOUR_APP_SECRET";
        private string AUDIO_FORMAT = "";
        private string DOMAIN = "";

        public UscASR()
        {
            Init();
        }

        private void Init()
        {
        }

        /// <summary>
        /// Null or empty input returns "" without calling the library. If creating the service
        /// fails, the method also returns "" and there is nothing to release. Once the handle
        /// exists, every exit, including one through the catch block, passes through a single
        /// usc_release_service.
        /// </summary>
        private string RecognizeData(byte[] data)
        {
            string result = "";
            if (data == null || data.Length == 0)
            {
                return result;
            }

            long handle = 0L;
            int nRet = usc_create_service(out handle);
            if (nRet != Convert.ToInt32(StatusUsc.USC_ASR_OK))
            {
                return result;
            }

            // Login happens before the options are set. If login fails, the handle is released and
            // the result is empty.
            nRet = usc_login_service(handle);
            if (nRet != Convert.ToInt32(StatusUsc.USC_ASR_OK))
            {
                usc_release_service(handle);
                return result;
            }

            // Each option call's code is overwritten by the next, so only the code from
            // usc_start_recognizer decides whether recognition goes on.
            nRet = usc_set_option(handle, ParamIdUsc.USC_OPT_ASR_APP_KEY, APP_KEY);
            nRet = usc_set_option(handle, ParamIdUsc.USC_OPT_USER_SECRET, APP_SECRET);
            nRet = usc_set_option(handle, ParamIdUsc.USC_OPT_INPUT_AUDIO_FORMAT, AUDIO_FORMAT);
            nRet = usc_set_option(handle, ParamIdUsc.USC_OPT_RECOGNITION_FIELD, DOMAIN);
            nRet = usc_start_recognizer(handle);

            if (nRet != Convert.ToInt32(StatusUsc.USC_ASR_OK))
            {
                usc_release_service(handle);
                return result;
            }

            try
            {
                // The whole buffer is fed in one call. The result is read only when
                // usc_stop_recognizer returns 0; otherwise result stays "".
                nRet = usc_feed_buffer(handle, data, data.Length);
                nRet = usc_stop_recognizer(handle);

                if (nRet == 0)
                {
                    // The result buffer stays the library's and is freed by usc_release_service.
                    result = Marshal.PtrToStringAnsi(usc_get_result(handle));
                }
                // UTF8Encoding.Default resolves to Encoding.Default. The text is therefore encoded
                // with the system default code page and then decoded as UTF-8, and any bytes that
                // are not valid UTF-8 become U+FFFD. Zimu.OnUscDataRecognize trims that character
                // off the end of the text.
                byte[] TextBytes = UTF8Encoding.Default.GetBytes(result);
                result = UTF8Encoding.UTF8.GetString(TextBytes);
            }
            catch (Exception ex)
            {
                // Callers use StartsWith on the <-ERROR-> prefix to tell this message apart from
                // recognized text.
                result = String.Format("<-ERROR-> UscASR RecognizeData Occurs Exception:{0}", ex.Message);
            }

            usc_release_service(handle);

            return result;
        }

        /// <summary>
        /// Each call runs a full create-to-release cycle, so calls do not depend on one another.
        /// </summary>
        public string AsrData(byte[] data)
        {
            return RecognizeData(data);
        }
    }
}
