/*
 * Calls ScanCodeServiceImpl directly with hand-built rules to pin down how checkCode picks one
 * rule. The cases cover longest prefix, then longest postfix, the plain 12-digit case, separator
 * and paragraph counts, and null rule lists.
 */
using System.Collections.Generic;
using NORRAREL.Automation.AcceptData;
using Xunit;

namespace NORRAREL.Automation.AcceptData.Tests
{
    public class ScanCodeServiceImplTests
    {
        private static ScanRuleThirdDto Rule(string id, int scanLength, string prefix = null, string postfix = null)
        {
            // id and firstRuleId get the same value, so asserts can compare the returned
            // firstRuleCode with that one name.
            return new ScanRuleThirdDto { id = id, firstRuleId = id, scanLength = scanLength, prefix = prefix, postfix = postfix };
        }

        private static string Check(string code, params ScanRuleThirdDto[] rules)
        {
            // No match comes back as a null string, which the asserts below use to mean "refused".
            return new ScanCodeServiceImpl().checkCode(code, new List<ScanRuleThirdDto>(rules))?.firstRuleCode;
        }

        [Fact]
        public void CheckCodeTakesLongestPrefixThenLongestPostfix()
        {
            // YT1 beats YT as the longer prefix, and a postfix-only rule loses to both; with equal
            // prefixes, postfix 23 beats 3.
            Assert.Equal("CODE0004", Check("YT1234567890123", Rule("CODE0002", 15, "YT"), Rule("CODE0004", 15, "YT1"), Rule("CODE0001", 15, null, "3")));
            Assert.Equal("CODE0004", Check("YT1234567890123", Rule("CODE0002", 15, "YT", "3"), Rule("CODE0004", 15, "YT", "23")));
        }

        [Fact]
        public void CheckCodeRefusesLeadingZeroAndTakesOnlyTwelveDigitsWithoutPrefixOrPostfix()
        {
            // The 12-digit rule refuses a leading zero and a leading letter, and a null rule list
            // gives null.
            Assert.Null(Check("012345678901", Rule("CODE0001", 12)));
            Assert.Null(Check("A12345678901", Rule("CODE0001", 12)));
            Assert.Equal("CODE0001", Check("112345678901", Rule("CODE0001", 12)));
            Assert.Null(new ScanCodeServiceImpl().checkCode("112345678901", null));
        }

        [Fact]
        public void CheckCodeNeedsSeparatorAndParagraphCount()
        {
            ScanRuleThirdDto rule = Rule("CODE0019", 11, "P");
            rule.separativeSign = "-";
            rule.paragraphNum = 3;
            // P1234-56-78 is 11 characters and splits on - into 3 parts; P123456-789 gives only 2
            // parts and P1234567890 has no separator, so both fail.
            Assert.Equal("CODE0019", Check("P1234-56-78", rule));
            Assert.Null(Check("P123456-789", rule));
            Assert.Null(Check("P1234567890", rule));
        }

        [Fact]
        public void CheckNorrarelRegularImplTakesTheSameRuleAgainAndNoRules()
        {
            var service = new ScanCodeServiceImpl();
            var rules = new List<ScanRuleThirdDto> { Rule("CODE0001", 12) };
            // Asserts null for the same scan and rule list on two calls in a row, and for a null
            // list.
            Assert.Null(service.CheckNorrarelRegularImpl("112345678901", rules));
            Assert.Null(service.CheckNorrarelRegularImpl("112345678901", rules));
            Assert.Null(service.CheckNorrarelRegularImpl("112345678901", null));
        }
    }
}
