// Stand-ins for the workstation's helper libraries: the isotope table and text style
// (ShareLibraryWPF), the acquisition readers (Utils2020), the trace log (NovelLogManagement),
// the path of the algorithm templates (NovelPathHelper) and the image view interface
// (NovelImageInterface).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using DicomFileAPI;
using DicomFileAPI.NM;
using NovelImageObjectNS;

namespace ShareLibraryWPF
{
    public static class DcmFun
    {
        private static readonly Dictionary<string, float> m_dicHalfLifeToS = new Dictionary<string, float>
        {
            { "Tc99m", 6.0067f * 3600 },
            { "Co57", 271.74f * 86400 },
            { "I131", 8.0252f * 86400 },
        };

        /// <summary>
        /// Sets strIsotopeName to the acquisition's radionuclide and returns its half-life in
        /// seconds; 0 for an isotope that the table lacks or an instance that is not NM.
        /// </summary>
        public static float GetIsotopHalfLifeToS(NovelInstance inst, ref string strIsotopeName)
        {
            IDicomFileNMBase nmFile = inst?.DcmFileObj as IDicomFileNMBase;
            if (nmFile == null)
                return 0;
            strIsotopeName = nmFile.fodicomNMNovelAcqModel.RadionuclideName;
            float fHalfLife;
            return m_dicHalfLifeToS.TryGetValue(strIsotopeName, out fHalfLife) ? fHalfLife : 0;
        }
    }

    public static class StyleChange
    {
        /// <summary>
        /// The workstation's text style, plain: one font size for every text below the control.
        /// </summary>
        public static void TextTextBlock(FrameworkElement control)
        {
            TextElement.SetFontSize(control, 13);
        }
    }
}

namespace Utils2020
{
#pragma warning disable CS8981 // the library's own lower-case name, as the plug-in calls it
    public static class utils
    {
        public static DateTime getAcquisitionDateTime(NovelInstance inst)
        {
            IDicomFileNMBase nmFile = inst?.DcmFileObj as IDicomFileNMBase;
            return nmFile == null ? DateTime.MinValue : nmFile.fodicomNMNovelAcqModel.AcquisitionDateTime;
        }

        /// <summary>
        /// The energy spectrum of detector nDet: the first "EnergySpectrum" curve, the second one
        /// for detector 2 of a two-detector acquisition, as SaveInputDataFile chooses it.
        /// </summary>
        public static bool getEnergyCurve(NovelInstance inst, int nDet, ref CurveInfoItem curve)
        {
            IDicomFileNMBase nmFile = inst?.DcmFileObj as IDicomFileNMBase;
            if (nmFile == null)
                return false;
            int nStart = (inst.nMDetectorModule.listDetectorInfoSQ.Count == 2 && nDet == 2) ? 1 : 0;
            List<CurveInfoItem> curves = nmFile.fodicomNMNovelAcqModel.GetCurveInfoSQ();
            for (int i = 0; i < curves.Count; i++)
            {
                if (curves[i].CurveLabel.Contains("EnergySpectrum") && curves[i].CurveDimensions == 2 && curves[i].CurveData != null && nStart-- == 0)
                {
                    curve = curves[i];
                    return true;
                }
            }
            return false;
        }
    }
}

namespace NovelLogManagement
{
    public static class NovelLog
    {
        public static void WriteLog(string strModule, string strSource, string strFormat, object[] args)
        {
            Trace.WriteLine(strModule + " " + strSource + " " + string.Format(strFormat, args));
        }
    }
}

namespace NovelPathHelper
{
    public static class AlgorithmHelper
    {
        /// <summary>
        /// Relative to the workstation's working folder, beside its Config folder.
        /// </summary>
        public static string AlgorithmNEMA_TemplatesPath
        {
            get { return @"..\Config\AlgorithmNEMA\Templates"; }
        }
    }
}

namespace NovelImageInterface
{
    public interface INovelGeneralImageViewController
    {
        void ClearImageContainers();
        void AddImageContainer(NovelInstance inst);
    }
}
