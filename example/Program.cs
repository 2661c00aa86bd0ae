using System;
using System.Linq;
using NORRAREL.Automation.AcceptData;

namespace Example
{
    /// <summary>
    /// The back end's part: refresh the cache from the numbers and rule files, then check one scan.
    /// Usage: Example numbers.json VirtualPlay.json [code ...]
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            NORRARELHttpTransport.Fresh(args[0], args[1]);
            string[] codes = args.Skip(2).ToArray();

            CheckResult result = NORRARELHttpTransport.CheckCodesAndType(codes);
            Console.WriteLine("CheckCodesAndType: " + result.ResultCode + " " + result.Info + " " + result.Type);
            foreach (var item in NORRARELHttpTransport.CheckCodes(codes))
            {
                Console.WriteLine("CheckCodes: " + item.Key + " = " + item.Value);
            }
            Console.WriteLine("GetLineCodePrefix: " + string.Join(",", NORRARELHttpTransport.GetLineCodePrefix()));
        }
    }
}
