using Newtonsoft.Json;
using NORRAREL.Automation.Model;

namespace NORRAREL.Automation.AcceptData
{
    /// <summary>
    /// 扫描规则
    /// </summary>
    public class ScanRuleThirdDto : MdmBaseEntity
    {
        /// <summary>
        /// ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 关联一级规则Id
        /// </summary>
        public string firstRuleId { get; set; }

        /// <summary>
        /// 关联二级规则Id
        /// </summary>
        public string secondRuleId { get; set; }

        /// <summary>
        /// 关联加密规则ID
        /// </summary>
        public string encryptId { get; set; }

        /// <summary>
        /// 前缀
        /// </summary>
        public string prefix { get; set; }

        /// <summary>
        /// 后缀
        /// </summary>
        public string postfix { get; set; }

        /// <summary>
        /// 分割符号
        /// </summary>
        public string separativeSign { get; set; }

        /// <summary>
        /// 需要判断前缀段落
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? paragraphNum { get; set; }

        /// <summary>
        /// 扫描长度
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? scanLength { get; set; }

        /// <summary>
        /// 正则表达式
        /// </summary>
        public string regularExpression { get; set; }

        /// <summary>
        /// 字符类型 0-字母 1-数字 2-字母与数字 3-中文 4-特殊符号
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? charType { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string remark { get; set; }

        /// <summary>
        /// 所属系统
        /// </summary>
        public string syscode { get; set; }

        /// <summary>
        /// 接口展示系统用于数据上传
        /// </summary>
        public string showSystem { get; set; }

        /// <summary>
        /// 编码是否可用 1：可用 0：不可用
        /// </summary>
        public string used { get; set; }

        /// <summary>
        /// 接口展示编码可用
        /// </summary>
        public string showStatus { get; set; }

        /// <summary>
        /// 一级规则名称
        /// </summary>
        public string firstRuleName { get; set; }

        /// <summary>
        /// 二级规则名称
        /// </summary>
        public string secondRuleName { get; set; }

        /// <summary>
        /// 加密方案名称
        /// </summary>
        public string encryptName { get; set; }

        /// <summary>
        /// 是否可用展示
        /// </summary>
        public string showUsed { get; set; }
    }
}
