/*
 * Zimu stores these as ints: IFlyTek is 0, Baidu 1 and AISound 2.
 */
namespace ZimuBLL
{
    /// <summary>
    /// 语音识别服务商
    /// </summary>
    public enum ServiceProvider
    {
        IFlyTek,
        Baidu,
        AISound
    }
}
