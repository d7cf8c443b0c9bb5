/*
 * Checks CmdParser through its public calls. Parse takes the words, the allowed option letters and
 * the most arguments allowed, and returns false with ErrorMessage set when a check fails. Options
 * start with - or /, and their letters match without regard to case.
 */
using Xunit;
using ZenraTra.General;

namespace DataWallet.Tests
{
    public class CmdParserTests
    {
        [Fact]
        public void ParsesOptionsArgumentsHeadsAndTails()
        {
            CmdParser p = new CmdParser();
            Assert.True(p.Parse(new[] { "in.xdw", "-v", "/n:42", "-dx:a:b", "out.xdw" }, "vnd", 2));
            Assert.Equal(2, p.ArgumentCount);
            Assert.Equal(3, p.OptionCount);
            Assert.Equal("out.xdw", p.GetArgument(1));
            Assert.True(p.OptionPresent('V'));
            int n;
            Assert.True(p.Option('n').NumericTail(out n));
            Assert.Equal(42, n);
            // For -dx:a:b the head is the text before the first colon and the tail is everything
            // after it.
            Assert.Equal("x", p.Option('d').Head());
            Assert.Equal("a:b", p.Option('d').Tail());
        }

        [Fact]
        public void RejectsUnknownOptionsTooManyArgumentsAndDuplicates()
        {
            CmdParser p = new CmdParser();
            Assert.False(p.Parse(new[] { "-q" }, "v", 1));
            Assert.Equal("unknown options found", p.ErrorMessage);
            // An option the program looked up stays legitimate after LegitimateOptions.
            Assert.True(p.OptionPresent('q'));
            p.LegitimateOptions("v");
            Assert.True(p.Valid(1));
            // The same parser parses another command line afresh.
            Assert.True(p.Parse(new[] { "in", "-q" }, "q", 1));
            Assert.Equal("in", p.GetArgument(0));
            Assert.False(new CmdParser().Parse(new[] { "a", "b" }, "", 1));
            // -w and -W are the same option, so it counts as given twice.
            Assert.False(new CmdParser().Parse(new[] { "-w", "-W" }, "w", 0));
        }
    }
}
