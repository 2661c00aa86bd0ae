/*
 * Drives NORRARELHttpTransport end to end. Each test writes two temp files: a numbers file,
 * encrypted the way EncryptTxt.Decrypt reads it, and a JSON rules file. It loads both with Fresh,
 * forces the whitelist flag, and then compares the result code, info and rule type that
 * CheckCodesAndType gives for sample scans. The shared Numbers and Rules lists set the ranges and
 * prefixes that every expected value below is traced against.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using NORRAREL.Automation.AcceptData;
using NORRAREL.Automation.Model;
using Xunit;

namespace NORRAREL.Automation.AcceptData.Tests
{
    // The cache and the whitelist setting are process-wide, so these tests run one at a time.
    [Collection("NORRARELNumber cache")]
    public class NORRARELHttpTransportTests
    {
        /// <summary>
        /// Ranges and the special entry the whitelist cases are traced against: 12-digit codes from
        /// 100000000000 to 199999999999 (cateid 1), digit parts from 1000000000000 to 1999999999999
        /// (cateid 2), and 12-character codes headed by 9 (cateid 3).
        /// </summary>
        private static readonly List<OrderNumModel> Numbers = new List<OrderNumModel>
        {
            new OrderNumModel { cateid = 1, startpoint = 100000000000, destinationpoint = 199999999999 },
            new OrderNumModel { cateid = 2, startpoint = 1000000000000, destinationpoint = 1999999999999 },
            new OrderNumModel { cateid = 3, codelength = 12, headerflags = "9" }
        };

        /// <summary>
        /// JT appears twice under different firstRuleId values so one scan can match two rule
        /// types; YT1 and YT8 share CODE0021, and rule 4 sets no scanLength.
        /// </summary>
        private static readonly List<ScanRuleThirdDto> Rules = new List<ScanRuleThirdDto>
        {
            new ScanRuleThirdDto { id = "1", firstRuleId = "CODE0001", scanLength = 12, regularExpression = "^[0-9]{12}$" },
            new ScanRuleThirdDto { id = "2", firstRuleId = "CODE0002", scanLength = 15, prefix = "YT" },
            new ScanRuleThirdDto { id = "3", firstRuleId = "CODE0021", scanLength = 15, prefix = "YT1" },
            new ScanRuleThirdDto { id = "4", firstRuleId = "CODE0021", prefix = "YT8" },
            new ScanRuleThirdDto { id = "5", firstRuleId = "CODE0002", scanLength = 15, prefix = "JT" },
            new ScanRuleThirdDto { id = "6", firstRuleId = "CODE0004", scanLength = 15, prefix = "JT" }
        };

        private static string Write(string text)
        {
            // Every call makes a new temp file, so each Fresh reads its own files.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        // The numbers file as the README describes it: Base64 of AES-256-CBC, key SHA-256 and IV MD5 of Fresh's key.
        private static string WriteNumbers(List<OrderNumModel> numbers)
        {
            byte[] key = Encoding.UTF8.GetBytes("DECRYPT_KEY_PLACEHOLDER");
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(key);
                // Serializes the list to JSON, encrypts it with the key's SHA-256 as AES key and
                // its MD5 as IV, then Base64-encodes it, the reverse of the steps in
                // EncryptTxt.Decrypt.
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(numbers)), MD5.HashData(key));
                return Write(Convert.ToBase64String(cipher));
            }
        }

        private static void Fresh(bool checkWhiteList)
        {
            NORRARELHttpTransport.Fresh(WriteNumbers(Numbers), Write(JsonConvert.SerializeObject(Rules)));
            // Sets the private static isCheckWhiteList field by reflection, so results do not hang
            // on the appSettings of the test host's config file.
            typeof(NORRARELHttpTransport).GetField("isCheckWhiteList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, checkWhiteList);
        }

        private static string[] Check(params string[] codes)
        {
            CheckResult result = NORRARELHttpTransport.CheckCodesAndType(codes);
            // Flattens the result into an array so one Assert.Equal compares code, info and type
            // together; Type is null on the 404 results below.
            return new[] { result.ResultCode, result.Info, result.Type };
        }

        [Fact]
        public void FreshThenCheckCodesAndTypeTakesTheCodeInARange()
        {
            Fresh(true);
            // Whitelist on: 234567890123 lies above the cateid 1 end 199999999999 and is not
            // headed by 9, so only 123456789012 is left and returned.
            Assert.Equal(new[] { "200", "123456789012", "CODE0001" }, Check("234567890123", "123456789012"));
        }

        [Fact]
        public void CheckCodesAndTypeWithoutWhiteList()
        {
            Fresh(false);
            // Without the whitelist: an empty array, a scan matching no rule, one matching scan
            // among junk, two matching scans, and one scan that both JT rules of different types
            // match.
            Assert.Equal(new[] { "404", "条码为空", null }, Check());
            Assert.Equal(new[] { "404", "非圆通有效面单-000", null }, Check("abc"));
            Assert.Equal(new[] { "200", "234567890123", "CODE0001" }, Check("234567890123", "abc"));
            Assert.Equal(new[] { "404", "多条码:123456789012,234567890123", null }, Check("234567890123", "123456789012"));
            Assert.Equal(new[] { "404", "JT1234567890123匹配到多条规则", null }, Check("JT1234567890123"));
        }

        [Fact]
        public void CheckCodesAndTypeWithWhiteList()
        {
            Fresh(true);
            // Both codes are 12 long and headed by 9, giving -100; two codes inside the cateid 1
            // range give -200; a code in no range gives -201.
            Assert.Equal("非圆通有效面单-100", Check("912345678901", "923456789012")[1]);
            Assert.Equal("非圆通有效面单-200", Check("123456789012", "134567890123")[1]);
            Assert.Equal("非圆通有效面单-201", Check("234567890123")[1]);
            // A single 9-headed code is returned even with an out-of-range code beside it.
            Assert.Equal(new[] { "200", "912345678901", "CODE0001" }, Check("912345678901", "234567890123"));
            // The digits 1234567890123 fall inside the cateid 2 range and 2234567890123 above it,
            // so the first YT code is returned.
            Assert.Equal(new[] { "200", "YT1234567890123", "CODE0002" }, Check("YT1234567890123", "YT2234567890123"));
        }

        [Fact]
        public void CheckCodesGivesOneEntry()
        {
            Fresh(true);
            // CheckCodes gives the same outcome as a one-entry map from result code to the code,
            // or to the info text on failure.
            Assert.Equal(new Dictionary<string, string> { { "200", "123456789012" } }, NORRARELHttpTransport.CheckCodes(new[] { "123456789012" }));
            Assert.Equal(new Dictionary<string, string> { { "404", "非圆通有效面单-201" } }, NORRARELHttpTransport.CheckCodes(new[] { "234567890123" }));
        }

        [Fact]
        public void GetLineCodePrefixListsCODE0021Prefixes()
        {
            Fresh(true);
            // Prefixes of both CODE0021 rules in rule order, including rule 4, which sets no
            // scanLength.
            Assert.Equal(new List<string> { "YT1", "YT8" }, NORRARELHttpTransport.GetLineCodePrefix());
        }

        [Fact]
        public void FreshKeepsCachedDataWhenAFileIsMissingOrUnreadable()
        {
            Fresh(true);
            var otherRules = new List<ScanRuleThirdDto> { Rules[0], new ScanRuleThirdDto { firstRuleId = "CODE0021", prefix = "ZT" } };
            string rulesFile = Write(JsonConvert.SerializeObject(otherRules));
            // Numbers written as plain JSON instead of the encrypted form make Fresh throw, and
            // the earlier rules stay in force, as the unchanged prefixes show.
            Assert.ThrowsAny<Exception>(() => NORRARELHttpTransport.Fresh(Write(JsonConvert.SerializeObject(Numbers)), rulesFile));
            Assert.Equal(new List<string> { "YT1", "YT8" }, NORRARELHttpTransport.GetLineCodePrefix());

            // A missing numbers file does not throw: the new rules replace the old ones, while the
            // earlier number ranges still filter 234567890123 out.
            NORRARELHttpTransport.Fresh(Path.Combine(Path.GetTempPath(), "missing-numbers.json"), rulesFile);
            Assert.Equal(new List<string> { "ZT" }, NORRARELHttpTransport.GetLineCodePrefix());
            Assert.Equal("123456789012", Check("234567890123", "123456789012")[1]);
        }
    }
}
