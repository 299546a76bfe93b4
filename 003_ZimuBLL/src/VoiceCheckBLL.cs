namespace ZimuBLL
{
    /// <summary>
    /// 语音识别使用次数
    /// </summary>
    public class VoiceCheckBLL
    {
        /// <summary>
        /// Segments sent out for recognition; Zimu adds one for each.
        /// </summary>
        public int UseTimes;
    }
}
