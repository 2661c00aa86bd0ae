/*
 * Outcome of one barcode check: a status code, an info text and the matched type code.
 */
using System;

namespace NORRAREL.Automation.AcceptData
{
    public class CheckResult
    {
        public string ResultCode
        {
            get;
            set;
        }

        public string Info
        {
            get;
            set;
        }

        public string Type
        {
            get;
            set;
        }
    }
}
