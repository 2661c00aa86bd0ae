using System;

namespace NORRAREL.Automation.AcceptData
{
    //扫描枪扫描的条码结果
    [Serializable]
    public class ScanResult
    {
        //一级规则的类型这里就是第一级条码类型的编号
        public string firstRuleCode { get; set; }
        //二级规则的类型这里就是第二级规则目前未使用但是在返回结果中一般都有
        public string secondRuleCode { get; set; }
        //三级规则的ID
        public string thirdRuleId { get; set; }
        //加密规则
        public string encryptId { get; set; }

        //加密key  解密条码会用到
        public string encryptkey { get; set; }

        //加密Type  解密条码会用到  1:位移2:枚举替换
        public string encryptType { get; set; }
        //系统
        public string syscode { get; set; }
       
    }
}
