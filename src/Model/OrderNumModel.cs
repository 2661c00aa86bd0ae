namespace NORRAREL.Automation.Model
{
    /// <summary>
    /// 白名单条目：cateid 1 = 纯数字条码的号段，2 = 字母开头加数字条码的号段，3 = 特殊前缀
    /// </summary>
    public class OrderNumModel
    {
        public int cateid { get; set; }

        /// <summary>
        /// 号段起点，含
        /// </summary>
        public long startpoint { get; set; }

        /// <summary>
        /// 号段终点，含
        /// </summary>
        public long destinationpoint { get; set; }

        /// <summary>
        /// 特殊条码长度
        /// </summary>
        public int codelength { get; set; }

        /// <summary>
        /// 特殊条码开头标识
        /// </summary>
        public string headerflags { get; set; }
    }
}
