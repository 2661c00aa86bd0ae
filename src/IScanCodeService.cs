/*
 * Contract for checking one barcode against scan rules, yielding a ScanResult.
 */
using System.Collections.Generic;

namespace NORRAREL.Automation.AcceptData
{
    interface IScanCodeService
    {
        ScanResult checkCode(string barCode, List<ScanRuleThirdDto> scanlist);
    }
}
