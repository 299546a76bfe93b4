namespace Calabash.Configture.Common.WMsg
{
    /// <summary>
    /// Windows消息类
    /// </summary>
    public class UCWMessage
    {
        /// <summary>
        /// 静默更新消息编号
        /// </summary>
        public const int WM_UPDATE = 0x0400 + 0;
        /// <summary>
        /// 插件关闭消息编号
        /// </summary>
        public const int PLUGIN_CLOSED = 0x0400 + 20;

        /// <summary>
        /// CEF47内核检查编号
        /// </summary>
        public const int CHECK_CEF47 = 0x0400 + 33;

        /// <summary>
        /// 检查CEFClassic dll是否存在-自动检索app下的json
        /// </summary>
        public const int CHECK_CEF_CLASSIC_DLLS = 0x0400 + 34;

        /// <summary>
        /// 检查CEFStudio dll是否存在-自动检索app下的json
        /// </summary>
        public const int CHECK_CEF_STUDIO_DLLS = 0x0400 + 37;


        /// <summary>
        /// 检查ViewProHostPlugin是否存在
        /// </summary>
        public const int CHECK_VIEWPROHOSTPLUGIN = 0x0400 + 40;

        /// <summary>
        /// 检查ViewProHostPlugin_Studio是否存在
        /// </summary>
        public const int CHECK_VIEWPROHOSTPLUGIN_STUDIO = 0x0400 + 41;

        /// <summary>
        /// 检查classic是否存在环境
        /// </summary>
        public const int CHECK_VIEWPROHOSTENVIR_CLASSIC = 0x0400 + 42;

        /// <summary>
        /// 检查studio是否存在环境
        /// </summary>
        public const int CHECK_VIEWPROHOSTENVIR_STUDIO = 0x0400 + 43;

        /// <summary>
        /// 打开快捷键
        /// </summary>
        public const int STARTUP_HOTKEY = 0x0400 + 100 + 0;
        /// <summary>
        /// 关闭快捷键
        /// </summary>
        public const int CLOSE_HOTKEY = 0x0400 + 100 + 1;
        /// <summary>
        /// 检查快捷键
        /// </summary>
        public const int CHECK_HOTKEY = 0x0400 + 100 + 2;


        /// <summary>
        /// 打开中间件
        /// </summary>
        public const int STARTUP_VIEWMIDDLEWARE = 0x0400 + 100 + 20;
        /// <summary>
        /// 关闭中间件
        /// </summary>
        public const int CLOSE_VIEWMIDDLEWARE = 0x0400 + 100 + 21;
        /// <summary>
        /// 检查中间件
        /// </summary>
        public const int CHECK_VIEWMIDDLEWARE = 0x0400 + 100 + 22;


        /// <summary>
        /// 打开插件管理器
        /// </summary>
        public const int STARTUP_PLUGINSTARTER = 0x0400 + 100 + 40;
        /// <summary>
        /// 关闭插件管理器
        /// </summary>
        public const int CLOSE_PLUGINSTARTER = 0x0400 + 100 + 41;
        /// <summary>
        /// 检查插件管理器
        /// </summary>
        public const int CHECK_PLUGINSTARTER = 0x0400 + 100 + 42;


        /// <summary>
        /// 打开守护进程Host程序
        /// </summary>
        public const int STARTUP_DAEMONHOST = 0x0400 + 100 + 100;
        /// <summary>
        /// 关闭守护进程Host程序
        /// </summary>
        public const int CLOSE_DAEMONHOST = 0x0400 + 100 + 101;
        /// <summary>
        /// 检查守护进程Host程序
        /// </summary>
        public const int CHECK_DAEMONHOST = 0x0400 + 100 + 102;


        /// <summary>
        /// 打开游戏捕获
        /// </summary>
        public const int STARTUP_GAMECAPTURE = 0x0400 + 100 + 200;
        /// <summary>
        /// 关闭游戏捕获
        /// </summary>
        public const int CLOSE_GAMECAPTURE = 0x0400 + 100 + 201;
        /// <summary>
        /// 检查游戏捕获
        /// </summary>
        public const int CHECK_GAMECAPTURE = 0x0400 + 100 + 202;


        /// <summary>
        /// 打开账户体系
        /// </summary>
        public const int STARTUP_ACCOUNTFRAMEWORK = 0x0400 + 100 + 300;

        /// <summary>
        /// 关闭账户体系
        /// </summary>
        public const int CLOSE_ACCOUNTFRAMEWORK = 0x0400 + 100 + 301;

        /// <summary>
        /// 检查账户体系服务端口
        /// </summary>
        public const int CHECK_ACCOUNTFRAMEWORK = 0x0400 + 100 + 302;


    }
}
