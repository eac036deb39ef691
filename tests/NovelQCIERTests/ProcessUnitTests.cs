/*
 * Tests how the energy-resolution QC process unit takes spectra from acquisitions. Each test
 * builds an acquisition from a temporary text file through Acquisition, passes it to SetInputData
 * with a detector number, then checks the results and decodes curve data with Counts. The last
 * test calls the private SaveInputDataFile by reflection and checks that the written file holds
 * only the chosen detector's counts.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DicomFileAPI;
using DicomFileAPI.NM;
using NovelImageObjectNS;
using NovelQCDetIntrinsicEnergyResolutionActivityNS;
using Xunit;

namespace NovelQCIERTests
{
    public class ProcessUnitTests
    {
        private static NovelInstance Acquisition(params string[] lines)
        {
            string strPath = Path.GetTempFileName();
            File.WriteAllLines(strPath, lines);
            NovelInstance inst = new NovelInstance(strPath);
            // The temporary file is deleted as soon as the instance exists, so no test leaves a
            // file behind.
            File.Delete(strPath);
            return inst;
        }

        private static ulong[] Counts(CurveInfoItem curve)
        {
            // Curve data holds two 8-byte values per point, so 3 points need 6 ulongs, filled from
            // 48 bytes.
            ulong[] pairs = new ulong[curve.NumberOfPoints * 2];
            Buffer.BlockCopy(curve.CurveData, 0, pairs, 0, pairs.Length * 8);
            // Keeps the odd indices (1, 3 and 5 for 3 points), the second value of each pair,
            // which the tests compare as counts.
            return pairs.Where((value, i) => i % 2 == 1).ToArray();
        }

        [Fact]
        public void SetInputData_TwoIsotopes_TakesDetector2sSpectrumOfATwoDetectorAcquisition()
        {
            // With detector 2, the test expects the second spectrum line (3 9 4), while the lower
            // acquisition's only line is taken whole.
            NovelInstance upper = Acquisition("Tc99m", "2026-12-13 09:30:00", "1 5 2", "3 9 4");
            NovelInstance lower = Acquisition("Co57", "2026-12-13 10:00:00", "6 7 8 9");
            NovelQCIERProcessUnit unit = new NovelQCIERProcessUnit();

            unit.SetInputData(upper, lower, 2);

            Assert.True(unit.IsbDoubleISO);
            Assert.Equal(2, unit.DierResults.nDetectorSn);
            Assert.Equal("Tc99m", unit.DierResults.strIsotope1);
            Assert.Equal("Co57", unit.DierResults.strIsotope2);
            Assert.Equal(new DateTime(2026, 12, 13, 9, 30, 0), unit.DierResults.dtQC);
            Assert.Equal(new ulong[] { 3, 9, 4 }, Counts(unit.UpperInputCurvePointCollection));
            Assert.Equal(new ulong[] { 6, 7, 8, 9 }, Counts(unit.LowerInputCurvePointCollection));
            unit.Release();
        }

        [Fact]
        public void SetInputData_OneIsotope_HasNoLowerSpectrum()
        {
            NovelQCIERProcessUnit unit = new NovelQCIERProcessUnit();

            // A null lower acquisition gives a single-isotope result with no lower curve.
            unit.SetInputData(Acquisition("I131", "2026-12-13 11:00:00", "1 5 2", "3 9 4"), null, 1);

            Assert.False(unit.IsbDoubleISO);
            Assert.Equal("I131", unit.DierResults.strIsotope1);
            Assert.Equal(new ulong[] { 1, 5, 2 }, Counts(unit.UpperInputCurvePointCollection));
            Assert.Null(unit.LowerInputCurvePointCollection);
            unit.Release();
        }

        [Fact]
        public void SaveInputDataFile_Detector2_WritesDetector2sSpectrumPastAnotherCurve()
        {
            NovelInstance inst = Acquisition("Tc99m", "2026-12-13 09:30:00", "1 5 2", "3 9 4");
            ((IDicomFileNMBase)inst.DcmFileObj).fodicomNMNovelAcqModel.CurveInfoSQ.Insert(0, new CurveInfoItem { CurveLabel = "Dynamic", CurveDimensions = 1 });
            NovelQCIERProcessUnit unit = new NovelQCIERProcessUnit();
            unit.SetInputData(inst, null, 2);
            string strPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "Upper.dat");
            MethodInfo save = typeof(NovelQCIERProcessUnit).GetMethod("SaveInputDataFile", BindingFlags.NonPublic | BindingFlags.Instance);

            Assert.True((bool)save.Invoke(unit, new object[] { strPath, inst, new NovelQCIERParam() }));

            byte[] data = File.ReadAllBytes(strPath);
            // The file is read as bare 8-byte values, so the expected 3 9 4 means only counts are
            // written, with no paired values.
            ulong[] counts = new ulong[data.Length / 8];
            Buffer.BlockCopy(data, 0, counts, 0, data.Length);
            Assert.Equal(new ulong[] { 3, 9, 4 }, counts);
            File.Delete(strPath);
            unit.Release();
        }
    }
}
