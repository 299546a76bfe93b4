namespace ZimuBLL
{
    /// <summary>
    /// 字幕语言; the default 0 is reported as recognised, without conversion.
    /// </summary>
    public enum Language
    {
        SimplifiedChinese,
        TraditionalChinese
    }
}
