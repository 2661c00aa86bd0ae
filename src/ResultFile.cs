/*
 * Groups order-number records and scan rules into one object with two settable lists.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using NORRAREL.Automation.Model;

namespace NORRAREL.Automation.AcceptData
{
    public class ResultFile
    {
        public List<OrderNumModel> numberdata { get; set; }
        public List<ScanRuleThirdDto> regulardata { get; set; }
    }
}
