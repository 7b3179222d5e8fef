/*
 * Reads each enum's source file and collects the names of members that have no initializer or a
 * plain integer one. It then checks that Enum.Parse followed by ToString returns the same name.
 * Members set to another member's name share that member's value, so ToString could return either
 * name, and they are left out. The source directory is found from this test file's build-time
 * path.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using FENLEDEX.Library.PrintCapabilities;
using Xunit;
using static FENLEDEX.Library.Constants.PrinterTypeConstans;

namespace FENLEDEX.Tests.Library
{
    public class EnumNameTests
    {
        /// <summary>
        /// Names are stored and compared as text, so every member that is not another member's
        /// alias (numbered, or numbered by position) must come back from ToString unchanged.
        /// The members are read from the enum's source file.
        /// </summary>
        [Theory]
        [InlineData("Constants/PrinterTypeConstans.cs", typeof(PrinterType))]
        [InlineData("PrintCapabilities/LayoutType.cs", typeof(LayoutType))]
        [InlineData("PrintCapabilities/LayoutCategory.cs", typeof(LayoutCategory))]
        [InlineData("PrintCapabilities/PaperType.cs", typeof(PaperType))]
        [InlineData("PrintCapabilities/AttributeKey.cs", typeof(AttributeKey))]
        [InlineData("PrintCapabilities/PrintFinishType.cs", typeof(PrintFinishType))]
        [InlineData("PrintCapabilities/OvercoatType.cs", typeof(OvercoatType))]
        [InlineData("PrintCapabilities/OvercoatColorType.cs", typeof(OvercoatColorType))]
        [InlineData("PrintCapabilities/PaperTypeLandscape.cs", typeof(PaperTypeLandscape))]
        [InlineData("Layout/RenderPageType.cs", typeof(FENLEDEX.Library.Layout.RenderPageType))]
        [InlineData("Common/IBaseImage.cs", typeof(FENLEDEX.Library.Common.ExifOrientation))]
        [InlineData("PrintCapabilities/Borderless.cs", typeof(Borderless))]
        [InlineData("PrintCapabilities/BorderWidthType.cs", typeof(BorderWidthType))]
        [InlineData("PrintCapabilities/FrameType.cs", typeof(FrameType))]
        [InlineData("PrintCapabilities/FilterType.cs", typeof(FilterType))]
        [InlineData("Constants/PrinterFirmupServiceConstants.cs", typeof(FENLEDEX.Library.Constants.PrinterFirmupServiceConstants.FirmupStatus))]
        [InlineData("Constants/PrinterFirmupServiceConstants.cs", typeof(FENLEDEX.Library.Constants.PrinterFirmupServiceConstants.FirmupDownloadStatus))]
        public void MainNamesSurviveToString(string file, Type enumType)
        {
            var text = File.ReadAllText(Path.Combine(LibrarySource(), file));
            // The match is non-greedy and single-line, so the body runs from the enum's opening
            // brace to the first closing brace. If the enum is not found, the body is empty and
            // the NotEmpty check fails.
            var body = Regex.Match(text, @"enum\s+" + enumType.Name + @"\s*\{(.*?)\}", RegexOptions.Singleline).Groups[1].Value;
            // Line comments are stripped, members are split on commas and then on '='. A trailing
            // comma leaves an empty name, which is dropped. For example, "A = 1, B = A," gives
            // ["A","1"] and ["B","A"].
            var members = Regex.Replace(body, @"//.*", "").Split(',').Select(m => m.Split('=').Select(p => p.Trim()).ToArray()).Where(m => m[0].Length > 0);
            // "B = A" is excluded because "A" is not an integer. Hex initializers such as 0x10
            // also fail int.TryParse and are excluded.
            var mainNames = members.Where(m => m.Length == 1 || int.TryParse(m[1], out _)).Select(m => m[0]).ToList();

            Assert.NotEmpty(mainNames);
            Assert.All(mainNames, name => Assert.Equal(name, Enum.Parse(enumType, name).ToString()));
        }

        /// <summary>
        /// Three levels up from tests/FENLEDEX.Tests/Library is the folder that holds tests, so the
        /// library source must exist at that path when the tests run.
        /// </summary>
        private static string LibrarySource([CallerFilePath] string here = "") =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "../../../003_FENLEDEXLibrary/src"));
    }
}
