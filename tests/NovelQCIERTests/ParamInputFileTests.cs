/*
 * Checks that SaveIER_InputFile fills each key of the template at AlgorithmHelper's path with a
 * NovelQCIERParam value, copies other lines, and returns false without the template; Dispose
 * removes the template and the output after each test.
 */
using System;
using System.IO;
using NovelPathHelper;
using NovelQCDetIntrinsicEnergyResolutionActivityNS;
using Xunit;

namespace NovelQCIERTests
{
    public class ParamInputFileTests : IDisposable
    {
        // The code's own expression; on Linux its backslashes make it one file name in the working folder.
        private readonly string m_strTemplate = AlgorithmHelper.AlgorithmNEMA_TemplatesPath + @"\IntrinsicEnergyResolution_Template.par";
        /// <summary>
        /// GetTempFileName creates the empty file, and xUnit builds a new instance per test, so
        /// each test writes its own output.
        /// </summary>
        private readonly string m_strOutput = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(m_strTemplate);
            File.Delete(m_strOutput);
        }

        [Fact]
        public void SaveIER_InputFile_FillsEachKeyOfTheShippedTemplateAndCopiesOtherLines()
        {
            string strShipped = Path.Combine(AppContext.BaseDirectory, "Config", "AlgorithmNEMA", "Templates", "IntrinsicEnergyResolution_Template.par");
            // The extra first line has no key, so it must come out unchanged.
            File.WriteAllText(m_strTemplate, "// IER\n" + File.ReadAllText(strShipped));
            NovelQCIERParam param = new NovelQCIERParam
            {
                strRawAEnergySpectrumPath = "a.dat",
                strRawBEnergySpectrumPath = "b.dat",
                nNumberOfChannels = 1024,
                nRawFrameDataOffset = 8,
                fEnergyValueOfA = 140,
                fEnergyValueOfB = 122,
                fUpLine = 3,
                fDownLine = 2
            };

            Assert.True(NovelQCIERParam_InputFile.SaveIER_InputFile(m_strOutput, param));

            // Keys keep the template's order and are written as "Key:= value;"; the floats 140 and
            // 122 print with no decimal part.
            Assert.Equal(new[]
            {
                "// IER",
                "RawAEnergySpectrumPath:= a.dat;",
                "RawBEnergySpectrumPath:= b.dat;",
                "NumbOfChannels:= 1024;",
                "RawFrameDataOffset:= 8;",
                "EnergyValueOfA:= 140;",
                "EnergyValueOfB:= 122;",
                "UpLine:= 3;",
                "DownLine:= 2;"
            }, File.ReadAllLines(m_strOutput));
        }

        [Fact]
        public void SaveIER_InputFile_IsFalseWithoutTemplate()
        {
            // File.Delete ignores a missing file, so the template is absent whatever ran before.
            File.Delete(m_strTemplate);
            Assert.False(NovelQCIERParam_InputFile.SaveIER_InputFile(m_strOutput, new NovelQCIERParam()));
        }
    }
}
