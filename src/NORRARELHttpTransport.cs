/*
 * Decides whether a set of scanned barcodes yields exactly one accepted code, using rule and
 * number-range data that Fresh loads from two JSON files into the cache entry "NORRARELNumber".
 * CheckCodesAndType first keeps the codes that ScanCodeServiceImpl.checkCode matches against the
 * cached rules, and with the configured white-list check off it accepts a single survivor. With
 * the check on, survivors are split by CheckSpecial (length and leading-flag entries) and
 * CheckWhiteList (numeric ranges), and one code from those lists is accepted only when it is
 * unambiguous. The three check helpers read the cache on every call, so until Fresh has stored
 * rules every check answers "404".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NORRAREL.Automation.Model;

namespace NORRAREL.Automation.AcceptData
{
    public class NORRARELHttpTransport
    {
        /// <summary>
        /// Read once when the type is initialised, so later configuration changes are not seen by
        /// this class.
        /// </summary>
        private static bool isCheckWhiteList = common.ToolsNorrarelConfig.IsCheckWhiteList();
        /// <summary>
        /// One shared instance serves every call; checkCode uses no instance fields, unlike
        /// CheckNorrarelRegularImpl.
        /// </summary>
        private static ScanCodeServiceImpl service = new ScanCodeServiceImpl();


        /// <summary>
        /// Collapses the result into a one-entry dictionary keyed by ResultCode with Info as the
        /// value, so the matched type code is dropped.
        /// </summary>
        public static Dictionary<string, string> CheckCodes(string[] codes)
        {
            CheckResult result = CheckCodesAndType(codes);

            return new Dictionary<string, string> { { result.ResultCode, result.Info } };
        }

        /// <summary>
        /// Exceptions raised inside, including the several-rules error from dealWithPostfix, are
        /// caught and returned as "404" with the exception message as Info.
        /// </summary>
        public static CheckResult CheckCodesAndType(string[] codes)
        {
            try
            {
                if (codes == null || codes.Count() == 0)
                {
                    return new CheckResult()
                    {
                        ResultCode = "404",
                        Info = "条码为空"
                    };
                }

                var listBefore = new List<RegularCheckResult>();
                var listAfter = new List<RegularCheckResult>();
                var listAfter2 = new List<RegularCheckResult>();

                // Sorting by Code lets SequenceEqual below compare both lists position by
                // position. Each input code yields at most one entry, so a code scanned twice
                // appears twice and counts as two matches.
                listBefore = CheckNorrarelRegular(codes).OrderBy(t => t.Code).ToList();

                // No code matched a cached rule, or the cache holds no rules.
                if (listBefore == null || listBefore.Count() == 0)
                {
                    return new CheckResult()
                    {
                        ResultCode = "404",
                        Info = "非圆通有效面单-000"
                    };
                }

                if (!isCheckWhiteList)
                {
                    if (listBefore.Count == 1)
                    {
                        return new CheckResult()
                        {
                            ResultCode = "200",
                            Info = listBefore.First().Code,
                            Type = listBefore.First().TypeCode
                        };
                    }
                    else
                    {
                        // Info lists every matching code, comma-separated, in sorted order.
                        return new CheckResult()
                        {
                            ResultCode = "404",
                            Info = "多条码:" + string.Join(",", listBefore.Select(item => item.Code))
                        };
                    }
                }
                else
                {
                    // Codes whose length and leading characters match a cateid 3 entry; empty when
                    // the cache has no such entry.
                    listAfter = CheckSpecial(listBefore).OrderBy(t => t.Code).ToList();

                    // True only when every matched code is also special. Example: matched [A,B]
                    // against special [A,B] takes this branch, while [A,B] against [A] does not.
                    if (listBefore.SequenceEqual(listAfter))
                    {
                        if (listAfter.Count == 1)
                        {
                            return new CheckResult()
                            {
                                ResultCode = "200",
                                Info = listAfter.First().Code,
                                Type = listAfter.First().TypeCode
                            };
                        }
                        else
                        {
                            // Several codes are all special, so the answer is ambiguous and none
                            // is accepted.
                            return new CheckResult()
                            {
                                ResultCode = "404",
                                Info = "非圆通有效面单-100"
                            };
                        }
                    }

                    // Only the non-special codes are tested against the ranges. Example: for
                    // matched [A,B] with A special and B inside a range, listAfter2 is [B] and B
                    // is returned, so a range hit wins over a special hit.
                    listAfter2 = CheckWhiteList(listBefore.Except(listAfter).ToList()).OrderBy(t => t.Code).ToList();

                    if (listAfter2.Count == 1)
                    {
                        return new CheckResult()
                        {
                            ResultCode = "200",
                            Info = listAfter2.First().Code,
                            Type = listAfter2.First().TypeCode
                        };
                    }
                    else if (listAfter2.Count > 1)
                    {
                        return new CheckResult()
                        {
                            ResultCode = "404",
                            Info = "非圆通有效面单-200"
                        };
                    }

                    // No range hit, so the code falls back to the special codes and accepts only a
                    // single one.
                    if (listAfter.Count == 1)
                    {
                        return new CheckResult()
                        {
                            ResultCode = "200",
                            Info = listAfter.First().Code,
                            Type = listAfter.First().TypeCode
                        };
                    }
                    else
                    {
                        return new CheckResult()
                        {
                            ResultCode = "404",
                            Info = "非圆通有效面单-201"
                        };
                    }
                }
             
            }
            catch (Exception ex)
            {
                return new CheckResult()
                {
                    ResultCode = "404",
                    Info = ex.Message
                };
            }
        }


        /// <summary>
        /// Pairs each input code with the first-level rule id of the rule checkCode picks. Codes
        /// that no rule matches are left out, and a missing or empty rule cache yields an empty
        /// list.
        /// </summary>
        private static List<RegularCheckResult> CheckNorrarelRegular(string[] codes)
        {
            ResultFile cacheData = common.CacheHelper.Read("NORRARELNumber") as ResultFile;
            if (cacheData == null || cacheData.regulardata == null || cacheData.regulardata.Count == 0)
            {
                return new List<RegularCheckResult>();
            }

            List<RegularCheckResult> list = new List<RegularCheckResult>();
            foreach (string code in codes)
            {   
                // checkCode throws when several rules stay tied; the exception leaves this loop
                // and CheckCodesAndType turns it into a 404.
                var result = service.checkCode(code, cacheData.regulardata);
                if (result != null)
                {
                    list.Add(new RegularCheckResult()
                    {
                        Code = code,
                        TypeCode = result.firstRuleCode
                    });
                }
            }

            return list;
        }

        /// <summary>
        /// Accepts a code when its numeric value lies in an inclusive range: all-digit codes are
        /// checked against cateid 1 ranges, and letter-prefixed codes against cateid 2 ranges.
        /// </summary>
        private static List<RegularCheckResult> CheckWhiteList(List<RegularCheckResult> codes)
        {
            ResultFile cacheData = common.CacheHelper.Read("NORRARELNumber") as ResultFile;
            // Returns nothing when the cache holds only cateid 3 entries, because those are used
            // by CheckSpecial alone.
            if (cacheData == null || cacheData.numberdata == null || cacheData.numberdata.Count == 0 || !cacheData.numberdata.Where(x => x.cateid != 3).Any())
            {
                return new List<RegularCheckResult>();
            }

            var listChildNumber = cacheData.numberdata.Where(x => x.cateid == 1).ToList();
            var listHardNumber = cacheData.numberdata.Where(x => x.cateid == 2).ToList();

            List<RegularCheckResult> list = new List<RegularCheckResult>();
            foreach (var code in codes)
            {
                long onlyNum;
                // Example: "123456" parses to 123456 and passes if some cateid 1 entry has
                // startpoint <= 123456 <= destinationpoint.
                if (long.TryParse(code.Code, out onlyNum))
                {
                    if (listChildNumber.Where(t => t.startpoint <= onlyNum && t.destinationpoint >= onlyNum).Any())
                    {
                        list.Add(code);
                    }
                }
                else
                {
                    // Strips digits, so alph keeps letters and any other non-digit characters.
                    string alph = Regex.Replace(code.Code, @"[0-9]", "", RegexOptions.IgnoreCase);//获得字母
                    // Strips Latin letters only, so any other character stays in num;
                    // Convert.ToInt64 below then throws, and the caller reports that as a 404.
                    string num = Regex.Replace(code.Code, @"[a-z]", "", RegexOptions.IgnoreCase);//获得数字
                    if (!string.IsNullOrEmpty(alph) && !string.IsNullOrEmpty(num))
                    {
                        // All non-digit characters must form one leading block. Example: "AB123"
                        // gives alph "AB" and num "123" and is checked as 123, while "A1B2" gives
                        // "AB", fails StartsWith and is skipped.
                        if (code.Code.StartsWith(alph))
                        {
                            onlyNum = Convert.ToInt64(num);
                            if (listHardNumber.Where(t => t.startpoint <= onlyNum && t.destinationpoint >= onlyNum).Any())
                            {
                                list.Add(code);
                            }
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Value pair of one matched code and the first-level rule id it matched.
        /// </summary>
        private struct RegularCheckResult : IEquatable<RegularCheckResult>
        {
            public string Code
            {
                get;
                set;
            }

            public string TypeCode
            {
                get;
                set;
            }


            /// <summary>
            /// Equality compares Code only, so SequenceEqual and Except treat two entries with the
            /// same code but different TypeCode as equal.
            /// </summary>
            public bool Equals(RegularCheckResult other)
            {
                return Code.Equals(other.Code);
            }
        }
       

        /// <summary>
        /// Keeps codes that match some cateid 3 entry on both exact length and leading headerflags.
        /// Example: an entry with codelength 12 and headerflags "88" accepts "881234567890".
        /// </summary>
        private static List<RegularCheckResult> CheckSpecial(List<RegularCheckResult> codes)
        {
            ResultFile cacheData = common.CacheHelper.Read("NORRARELNumber") as ResultFile;
            if (cacheData == null || cacheData.numberdata == null || cacheData.numberdata.Count == 0 || !cacheData.numberdata.Where(x => x.cateid == 3).Any())
            {
                return new List<RegularCheckResult>();
            }

            var listSpecial = cacheData.numberdata.Where(x => x.cateid == 3).ToList();

            List<RegularCheckResult> list = new List<RegularCheckResult>();
            foreach (var code in codes)
            {
                if (listSpecial.Where(t => t.codelength == code.Code.Length && code.Code.StartsWith(t.headerflags)).Any())
                {
                    list.Add(code);
                }
            }

            return list;
        }

        //刷新缓存文件中数据
        public static void Fresh(string numberspath = @"D:\numbers.json", string regularpath = @"D:\VirtualPlay.json")
        {
            // Logs the start to NorrarelCheck.txt in the working directory before either file is
            // read.
            File.AppendAllText(Path.Combine(Environment.CurrentDirectory,"NorrarelCheck.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "：" + "Start" + ", numberpath = " + numberspath + ",regularpath = " + regularpath + "\r\n");
            // Starts from the current cache contents, so a list that fails to load keeps its
            // previous value.
            ResultFile result = common.CacheHelper.Read("NORRARELNumber") as ResultFile ?? new ResultFile();
            ResultFile newData = new ResultFile();
            try
            {
                if (File.Exists(numberspath))
                {
                    // The numbers file is decrypted before parsing, while the rules file below is
                    // parsed as plain JSON.
                    string numbers = File.ReadAllText(numberspath);
                    //名单数据加密替换，外部嵌套解密
                    numbers = common.EncryptTxt.Decrypt(numbers, "DECRYPT_KEY_PLACEHOLDER");
                    //反序列化名单数据
                    newData.numberdata = common.ToolsJson.DeserializeJsonToObj<List<NORRAREL.Automation.Model.OrderNumModel>>(numbers);
                }

                if (File.Exists(regularpath))
                {
                    string regulars = File.ReadAllText(regularpath);
                    newData.regulardata = common.ToolsJson.DeserializeJsonToObj<List<ScanRuleThirdDto>>(regulars);
                }

                // Each list replaces the cached one only when its file produced a non-empty list;
                // a missing file or an empty list keeps the previous data.
                if ((newData.numberdata != null && newData.numberdata.Count() > 0))//替换新数据
                {
                    result.numberdata = newData.numberdata;
                }
                if ((newData.regulardata != null && newData.regulardata.Count() > 0))
                {
                    result.regulardata = newData.regulardata;
                }
                //保证原数据存在，防止白名单与规则获取失败，导致数据丢失
                if ((result.numberdata == null || result.numberdata.Count() == 0) && (result.regulardata == null || result.regulardata.Count() == 0))
                {
                    // There is no usable data, old or new, so the failure is logged and the cache
                    // is not written.
                    File.AppendAllText(Path.Combine(Environment.CurrentDirectory, "NorrarelCheck.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "：" + "刷新白名单失败     " + "\r\n");
                }
                else
                {
                    File.AppendAllText(Path.Combine(Environment.CurrentDirectory, "NorrarelCheck.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "：" + "刷新白名单成功     " + "\r\n");
                    // With DateTime.MaxValue as the expiry the entry does not time out; each later
                    // successful Fresh overwrites it.
                    common.CacheHelper.Add("NORRARELNumber", result, DateTime.MaxValue);
                }
            }
            catch (Exception ex)
            {
                // Read, decrypt and parse errors are logged with their message and then rethrown
                // to the caller.
                File.AppendAllText(Path.Combine(Environment.CurrentDirectory, "NorrarelCheck.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "：" + "刷新白名单异常:" + ex.Message + "\r\n");
                throw ex;
            }
        }

         // client端获取圆通面单条码前缀
        public static List<string> GetLineCodePrefix()
        {
            // This id is not among ScanCodeServiceImpl.checkFirstRuleIds, so checkCode never
            // accepts a code through these rules.
            string regularId = "CODE0021"; // 圆通条码

            List<string> prefix = new List<string>();
            ResultFile numData = common.CacheHelper.Read("NORRARELNumber") as ResultFile;
            if (numData == null || numData.regulardata == null || numData.regulardata.Count == 0)
            {
                return prefix;
            }

            foreach (var item in numData.regulardata)
            {
                // Every rule with this first-level id adds its prefix in cache order, with
                // duplicates and null prefixes kept as they are.
                if (item.firstRuleId == regularId)
                {
                    prefix.Add(item.prefix);
                }
            }
            return prefix;
        }

    }
}
