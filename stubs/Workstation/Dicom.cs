// Stand-in for the workstation's DICOM layer. No DICOM package is served, so an NM acquisition is
// read from its plainest text form:
//   line 1: the radionuclide, such as Tc99m, Co57 or I131
//   line 2: the acquisition date-time, such as 2026-12-13 09:30:00
//   each further line: one detector's energy spectrum, its channel counts split by blanks
// Each detector gets an NMDetectorItem and an "EnergySpectrum" curve, in detector order.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DicomFileAPI;
using DicomFileAPI.NM;

namespace DicomFileAPI
{
    public class CurveInfoItem
    {
        public string CurveLabel { get; set; } = "";
        public int CurveDimensions { get; set; }
        public int NumberOfPoints { get; set; }
        /// <summary>
        /// Interleaved little-endian UInt64 (channel, count) pairs.
        /// </summary>
        public byte[] CurveData { get; set; }
    }
}

namespace DicomFileAPI.NM
{
    public class NMDetectorItem
    {
    }

    public class NMDetectorModule
    {
        public List<NMDetectorItem> listDetectorInfoSQ = new List<NMDetectorItem>();
    }

    public class NMNovelAcqModel
    {
        public string RadionuclideName = "";
        public DateTime AcquisitionDateTime;
        public List<CurveInfoItem> CurveInfoSQ = new List<CurveInfoItem>();

        public List<CurveInfoItem> GetCurveInfoSQ()
        {
            return CurveInfoSQ;
        }
    }

    public interface IDicomFileNMBase
    {
        NMNovelAcqModel fodicomNMNovelAcqModel { get; }
    }

    public class DicomFileNM : IDicomFileNMBase
    {
        public NMNovelAcqModel fodicomNMNovelAcqModel { get; } = new NMNovelAcqModel();
    }
}

namespace NovelImageObjectNS
{
    /// <summary>
    /// An opened NM acquisition.
    /// </summary>
    public class NovelInstance
    {
        public NMDetectorModule nMDetectorModule { get; } = new NMDetectorModule();
        public object DcmFileObj { get; }

        public NovelInstance(string strFilePath)
        {
            string[] lines = File.ReadAllLines(strFilePath).Where(line => line.Trim().Length > 0).ToArray();
            DicomFileNM dcmFile = new DicomFileNM();
            dcmFile.fodicomNMNovelAcqModel.RadionuclideName = lines[0].Trim();
            dcmFile.fodicomNMNovelAcqModel.AcquisitionDateTime = DateTime.Parse(lines[1], CultureInfo.InvariantCulture);
            foreach (string line in lines.Skip(2))
            {
                ulong[] counts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(ulong.Parse).ToArray();
                ulong[] pairs = new ulong[counts.Length * 2];
                for (int i = 0; i < counts.Length; i++)
                {
                    pairs[2 * i] = (ulong)i;
                    pairs[2 * i + 1] = counts[i];
                }
                byte[] data = new byte[pairs.Length * 8];
                Buffer.BlockCopy(pairs, 0, data, 0, data.Length);
                nMDetectorModule.listDetectorInfoSQ.Add(new NMDetectorItem());
                dcmFile.fodicomNMNovelAcqModel.CurveInfoSQ.Add(new CurveInfoItem
                {
                    CurveLabel = "EnergySpectrum",
                    CurveDimensions = 2,
                    NumberOfPoints = counts.Length,
                    CurveData = data
                });
            }
            DcmFileObj = dcmFile;
        }
    }
}
