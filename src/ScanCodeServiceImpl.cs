/*
 * Matches a barcode against third-level rules and resolves ties between the rules that match.
 * checkCode keeps every rule that passes the length, regular-expression, first-level id, prefix,
 * postfix, separator and segment checks, then getScanResult picks one. A single match is used
 * directly; several are narrowed first by longest prefix and then by longest postfix, and a tie
 * that remains throws. CheckNorrarelRegularImpl applies the same filters but records each passing
 * rule with a score in ruleResult instead of choosing one. The private helpers treat an empty rule
 * field as no constraint.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NORRAREL.Automation.Model;

namespace NORRAREL.Automation.AcceptData
{
    /// <summary>
    /// Matches one scanned code against third-level barcode rules and maps the surviving rule to a
    /// ScanResult; keeps the rules matched by the last CheckNorrarelRegularImpl call in ruleResult.
    /// </summary>
    public class ScanCodeServiceImpl:IScanCodeService
    {
        #region 条码命中规则

        /// <summary>
        /// Keyed by rule object; cleared at the start of each CheckNorrarelRegularImpl call.
        /// </summary>
        private Dictionary<ScanRuleThirdDto, int> ruleResult = new Dictionary<ScanRuleThirdDto, int>();

        /// <summary>
        /// Only rules whose firstRuleId is in this set can match in either matching method; rules
        /// with any other id are skipped before the remaining checks.
        /// </summary>
        private static string[] checkFirstRuleIds = new string[]
        {
            "CODE0001",//韵达与圆通使用同一条码规则且都有自己的编码规则所以以韵达为主
            "CODE0002",
            "CODE0004",
            "CODE0020",
            "CODE0019"
        };//验证多个首条码规则集合


        #region 验证多个条码规则
        //验证多个条码规则 筛选出来的规则高命中的有填入前缀后缀的情况有先取最高的倒数第5条
        public string CheckNorrarelRegularImpl(string code, List<ScanRuleThirdDto> regularList)
        {
            // Cleared before the input checks, so an empty code or rule list leaves ruleResult
            // empty.
            ruleResult.Clear();
            if (string.IsNullOrEmpty(code) || regularList == null || regularList.Count == 0)
            {
                return null;
            }
            foreach (var regular in regularList)//第一轮
            {
                nMatchCount = 0;
                // These filters mirror checkCode one for one, so a filter changed in one method
                // needs the same change in the other.
                if (!(code.Length == regular.scanLength && checkbarCodeExpression(code, regular.regularExpression) && checkFirstRuleIds.Contains(regular.firstRuleId)))
                {
                    continue;
                }
                var isMatchPrefix = checkPrefix(code, regular.prefix);
                var isMatchPostfix = checkPostfix(code, regular.postfix);
                var isMatchSeparativeSign = checkSeparativeSign(code, regular.separativeSign);
                var isMatchParagraphNum = checkParagraphNum(code, regular.paragraphNum, regular.separativeSign);//这个只有貌似邮政会使用
                if (!(isMatchPrefix && isMatchPostfix && isMatchSeparativeSign && isMatchParagraphNum))
                {
                    continue;
                }
                if (regular.prefix == null && regular.postfix == null && !Regex.IsMatch(code, @"^\d{12}$"))
                {
                    continue;
                }

                // Same leading-zero rejection as in checkCode, independent of the rule.
                if (code.Substring(0, 1) == "0")//韵达第一级规则不能第一个开头为0 身份证先进性隔开
                {
                    continue;
                }
                var prefix = !string.IsNullOrEmpty(regular?.prefix) && regular?.prefix.Length > 0;
                var postfix = !string.IsNullOrEmpty(regular?.postfix) && regular?.postfix.Length > 0;
                var separa = !string.IsNullOrEmpty(regular?.separativeSign) && regular?.separativeSign.Length > 0;
                var regexs = !string.IsNullOrEmpty(regular?.regularExpression) && regular?.regularExpression.Length > 0;
                // The score counts how many of prefix, postfix, separator and expression are
                // non-empty, from 0 to 4. Example: a rule with only a prefix and an expression
                // scores 2.
                var levelScore = 0;
                if (prefix) { levelScore = 1; }
                if (postfix) { levelScore = levelScore + 1; }
                if (separa) { levelScore = levelScore + 1; }
                if (regexs) { levelScore = levelScore + 1; }

                
                // Keyed by the rule object, so Add throws if the same rule instance occurs twice
                // in regularList.
                ruleResult.Add(regular, levelScore);//规则命中
                continue;
            }
            return null;
        }
        #endregion
        #region 公共方法 用于本地接口和圆通接口等共用
        /// <summary>
        /// Returns null for empty inputs or when no rule matches, and throws when several rules
        /// survive the prefix and postfix tie-breaks.
        /// </summary>
        public ScanResult checkCode(string barCode, List<ScanRuleThirdDto> scanlist)
        {
            if (string.IsNullOrEmpty(barCode) || scanlist == null || scanlist.Count == 0)
            {
                return null;
            }
            var listScanRule = new List<ScanRuleThirdDto>();
            foreach (var third in scanlist)
            {
                // Length must equal scanLength exactly; a rule with no scanLength never matches,
                // because comparing an int with a null int? is false. The expression is searched
                // anywhere in the code unless it is anchored.
                if (!(barCode.Length == third.scanLength && checkbarCodeExpression(barCode, third.regularExpression) && checkFirstRuleIds.Contains(third.firstRuleId)))
                {
                    continue;
                }
                var isMatchPrefix = checkPrefix(barCode, third.prefix);
                var isMatchPostfix = checkPostfix(barCode, third.postfix);
                var isMatchSeparativeSign = checkSeparativeSign(barCode, third.separativeSign);
                var isMatchParagraphNum = checkParagraphNum(barCode, third.paragraphNum, third.separativeSign);
                if (!(isMatchPrefix && isMatchPostfix && isMatchSeparativeSign && isMatchParagraphNum))
                {
                    continue;
                }
                // Rules with neither prefix nor postfix accept only codes of exactly 12 digits; an
                // empty-string prefix is not null, so it does not trigger this check.
                if (third.prefix == null && third.postfix == null && !Regex.IsMatch(barCode, @"^\d{12}$"))
                {
                    continue;
                }

                // This test does not depend on the rule, so any code starting with '0' matches no
                // rule and checkCode returns null.
                if (barCode.Substring(0, 1) == "0")//圆通第一级规则不能第一个开头为0
                {
                    continue;
                }
                listScanRule = checkSimilarLevel(third, listScanRule);//找出最接近的规则返回条码的类型编码
            }

            return getScanResult(barCode, listScanRule);
        
        }

        /// <summary>
        /// Appends third to map and returns that same list instance; the caller collects every
        /// passing rule this way before any ranking.
        /// </summary>
        private List<ScanRuleThirdDto> checkSimilarLevel(ScanRuleThirdDto third, List<ScanRuleThirdDto> map)
        {
            var prefix = !string.IsNullOrEmpty(third?.prefix) && third?.prefix.Length > 0;
            var postfix = !string.IsNullOrEmpty(third?.postfix) && third?.postfix.Length > 0;
            var separa = !string.IsNullOrEmpty(third?.separativeSign) && third?.separativeSign.Length > 0;
            var regexs = !string.IsNullOrEmpty(third?.regularExpression) && third?.regularExpression.Length > 0;
            var levelScore = 0;
            if (prefix) { levelScore = 1; }
            if (postfix) { levelScore = levelScore + 1; }
            if (separa) { levelScore = levelScore + 1; }
            if (regexs) { levelScore = levelScore + 1; }

            map.Add(third);
            return map;
        }



        /// <summary>
        /// One candidate maps directly to a result; several go through the prefix and then the
        /// postfix tie-breaks.
        /// </summary>
        private ScanResult getScanResult(string barCode, List<ScanRuleThirdDto> listScanRule)
        {
            if (listScanRule == null || listScanRule.Count == 0)
            {
                return null;
            }
            var scan = new ScanResult();
            if (listScanRule.Count() > 1)
            {
                scan = dealWithManyScanRule(barCode, listScanRule);
            }
            else if (listScanRule.Count() == 1)
            {
                scan = getScanResult(listScanRule.FirstOrDefault());
            }
            if (listScanRule == null || listScanRule.Count == 0)
            {
                return null;
            }
            return scan;
        }
        /// <summary>
        /// Picks the rule with the longest non-empty prefix. When that longest length is shared,
        /// the rules with that length go to dealWithPostfix, and when no rule has a prefix the
        /// whole list does. Example: prefixes "Y", "YT", "YT" give len 2 with a tie, so both "YT"
        /// rules go on, while "Y", "YT" picks the "YT" rule.
        /// </summary>
        private ScanResult dealWithManyScanRule(string barCode, List<ScanRuleThirdDto> list)
        {
            int len = 0;
            ScanRuleThirdDto rule = null;
            var dict = new Dictionary<string, string>();
            foreach (ScanRuleThirdDto third in list)
            {
                if (!string.IsNullOrEmpty(third.prefix))
                {
                    var temp = third.prefix.Length;
                    if (temp > len)
                    {
                        len = temp;
                        rule = third;
                    }
                    else if (temp == len)
                    {
                        // Marks a repeated length. Only the mark for the final longest length is
                        // checked below, so a tie at a shorter length no longer counts once a
                        // longer prefix appears.
                        dict[temp.ToString()] = "";
                    }
                }
            }
            var scanResult = new ScanResult();
            if (rule != null)
            {
                if (dict.ContainsKey(len.ToString()))
                {
                    var li = new List<ScanRuleThirdDto>();
                    foreach (ScanRuleThirdDto third in list)
                    {
                        if (!string.IsNullOrEmpty(third.prefix) && len == third.prefix.Length)
                        {
                            li.Add(third);
                        }
                    }
                    scanResult = dealWithPostfix(barCode, li);
                }
                else
                {
                     scanResult = getScanResult(rule);
                }
            }
            else
            {
                scanResult = dealWithPostfix(barCode, list);
            }
            return scanResult;
        }
        /// <summary>
        /// Makes the same choice on postfix length, but with no fallback: if no rule has a postfix,
        /// or two rules share the longest one, it throws an Exception whose message is the code
        /// followed by a several-rules text.
        /// </summary>
        private ScanResult dealWithPostfix(string barCode, List<ScanRuleThirdDto> list)
        {
            int len = 0;
            ScanRuleThirdDto rule = null;
            var dict = new Dictionary<string, string>();
            foreach (ScanRuleThirdDto third in list)
            {
                if (!string.IsNullOrEmpty(third.postfix))
                {
                    var temp = third.postfix.Length;
                    if (temp > len)
                    {
                        len = temp;
                        rule = third;
                    }
                    else if (temp == len)
                    {
                        dict[temp.ToString()] = "";
                    }
                }
            }
            if (rule == null)
            {
                throw new Exception(barCode + "匹配到多条规则");
            }
            if (dict.ContainsKey(len.ToString()))
            {
                throw new Exception(barCode + "匹配到多条规则");
            }
            return getScanResult(rule);
        }
        /// <summary>
        /// Copies the rule's ids, encryptId and syscode; encryptkey and encryptType of the result
        /// stay null.
        /// </summary>
        private ScanResult getScanResult(ScanRuleThirdDto third)
        {
            return new ScanResult
            {
                firstRuleCode = third.firstRuleId,
                secondRuleCode = third.secondRuleId,
                encryptId = third.encryptId,
                syscode = third.syscode,
                thirdRuleId = third.id
            };
        }
        private bool checkPostfix(string barCode, string postfix)
        {
            if (string.IsNullOrEmpty(postfix))
            {
                return true;
            }
            return barCode.EndsWith(postfix);
        }
        private bool checkPrefix(string barCode, string prefix)
        {
            if (string.IsNullOrEmpty(prefix))
            {
                return true;
            }
            return barCode.StartsWith(prefix);
        }
        private bool checkSeparativeSign(string barCode, string separativeSign)
        {
            if (string.IsNullOrEmpty(separativeSign))
            {
                return true;
            }
            // The separator must occur, and its first occurrence must not be at index 0, so a code
            // that begins with the separator fails.
            return barCode.IndexOf(separativeSign) >= 1;
        }
        /// <summary>
        /// Passes when paragraphNum is 1 or there is no separator. Otherwise, splitting on any
        /// character of separativeSign must give exactly paragraphNum parts, so a null paragraphNum
        /// then always fails. Example: "12-34-56" with "-" gives 3 parts.
        /// </summary>
        private bool checkParagraphNum(string barCode, int? paragraphNum, string separativeSign)
        {
            if ((paragraphNum == 1) || string.IsNullOrEmpty(separativeSign))
            {
                return true;
            }
            return barCode.Split(separativeSign.ToCharArray()).Length == paragraphNum;
        }
        private bool checkbarCodeExpression(string barCode, string expression)
        {
            if (string.IsNullOrEmpty(expression))
            {
                return true;
            }
            // Regex.Match searches the whole string, so an unanchored expression such as \d{3}
            // accepts any code that contains three digits in a row.
            return Regex.Match(barCode, expression).Success;
        }

       
        #endregion
        #endregion
        #region 新增三层规则
        
        const string first_level_key = "a";
        const string second_level_key = "b";
        const string third_level_key = "c";
        const string fourth_level_key = "d";
        const string fifth_level_key = "e";
        int nMatchCount = 0;
        #endregion
    }
}
