/*
 * Enumerations for ad formats, ad placement, reward-ad placement, calendar units and in-app
 * purchase outcomes, all stored as plain int values.
 */
namespace PluginProps
{
    /// <summary>
    /// 插屏广告支持的类型
    /// </summary>
    public enum AdType
    {
        /// <summary>
        /// SQUARE through SMARTBANNER follow on as 2 to 5.
        /// </summary>
        BANNER = 1, // 横幅广告
        SQUARE, // 300x250插屏
        LEADERBOARD, // 728x90插屏, 平板电脑可用
        LARGEBANNER, // 自适应横幅广告高度
        SMARTBANNER  // 自适应横幅,自适应宽高
    };

    /// <summary>
    /// 广告展示位置
    /// </summary>
    public enum AdPos
    {
        //水平方向靠左
        LEFT = 1,
        //顶部
        TOP = 2,
        //水平方向靠右
        RIGHT = 4,
        //底部
        BOTTOM = 8,
        //垂直方向居中
        CENTER_VERTICAL = 16,
        //水平方向居中
        CENTER_HORIZONTAL = 32,
        //水平垂直方向都居中
        CENTER = 64
    };

    /// <summary>
    /// 用户积分广告类型
    /// </summary>
    public enum AdUserType
    {
        BANNER = 1,
        SQUARE
    };
    /// <summary>
    /// 用户积分广告展示位置
    /// </summary>
    public enum AdUserPos
    {
        /// <summary>
        /// Each value combines AdPos flags: TOPLEFT 3 is LEFT 1 plus TOP 2, TOP 34 is TOP 2 plus
        /// CENTER_HORIZONTAL 32, and LEFT 17 is LEFT 1 plus CENTER_VERTICAL 16.
        /// </summary>
        TOPLEFT = 3, TOP = 34, TOPRIGHT = 6,
        LEFT = 17, CENTER = 48, RIGHT = 20,
        BOTTOMLEFT = 9, BOTTOM = 40, BOTTOMRIGHT = 12
    };
    public enum CalendarUnit
    {
        /// <summary>
        /// Each value is a single bit starting at 4, so units can be ORed together; for example,
        /// Year|Month is 12.
        /// </summary>
        Year = 1 << 2,
        Month = 1 << 3,
        Day = 1 << 4,
        Hour = 1 << 5,
        Minute = 1 << 6,
        Second = 1 << 7,
        Week = 1 << 8
    };

    public enum InAppType
    {
        InAppNoPayment = 0, InAppNoWantToBuy = 1, InAppWantToBuy = 2,
        InAppFailed = 3, InAppRestored = 4, InAppRestoredFailed = 5,
        InAppBuyed = 6, InAppRefound = 7
    };
}
