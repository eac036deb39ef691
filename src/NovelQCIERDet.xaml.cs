/*
 * Code-behind for one detector's sub-panel. It holds the detector's calculate flag and the two
 * isotope energies typed by the user, which the activity reads through the main panel, and each
 * energy edit restarts the activity's calculation step. After a calculation, the owning panel
 * pushes results into the QC value table. It also redraws the spectrum chart from the curves of
 * the process unit it assigned through CurrentProcessUnit.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Documents;
using NovelMedical.Curves.Plotter.Base;
using System.Windows;
using System.Windows.Controls;
using NovelMedical.Curves.Common;
using System.Windows.Media;
using DicomFileAPI;
using NovelProtocolInterface;

namespace NovelQCDetIntrinsicEnergyResolutionActivityNS
{
    /// <summary>
    /// NovelQCIERDet.xaml 的交互逻辑
    /// </summary>
    public partial class NovelQCIERDet : UserControl
    {
        string[] m_strIsotopes = { "Tc99m-Co57", "Tc99m单核素", "I131-Tc99m" };

        //探测器的编号
        public string DetectorName { get; set; } = "";

        /// <summary>
        /// Defaults to true, so both detectors are calculated until the flag is cleared. The main
        /// panel reads it through IsFirstDetSelected and IsSecondDetSelected.
        /// </summary>
        private bool m_bCalc_Detector = true;
        public bool CalcDetector
        {
            set { m_bCalc_Detector = value; }
            get { return m_bCalc_Detector;  }
        }

        // 保存第一个同位素的名称
        public string Isotope1Name { get; private set; } = "";
        // 保存第二个同位素的名称
        public string Isotope2Name { get; private set; } = "";
        // 第一个同位素的能量
        public float fEnergyValueOfA { get; set; } = 0.0f;
        // 第二个同位素的能量
        public float fEnergyValueOfB { get; set; } = 0.0f;
        // 保存第一个同位素的峰的范围
        private KeyValuePair<int, int> m_isotope1PeakRange = new KeyValuePair<int, int>();
        public KeyValuePair<int, int> Isotope1PeakRange
        {
            set { m_isotope1PeakRange = value; }
            get { return m_isotope1PeakRange;  }
        }
        // 保存第二个同位素的峰的范围
        private KeyValuePair<int, int> m_isotope2PeakRange = new KeyValuePair<int, int>();
        public KeyValuePair<int, int> Isotope2PeakRange
        {
            set { m_isotope2PeakRange = value; }
            get { return m_isotope2PeakRange; }
        }

        public NovelQCIERDet()
        {
            InitializeComponent();
            // XAML bindings that have no explicit source resolve against this control's own
            // properties.
            DataContext = this;

            QCValueTable.QCValueTableDisplayName = "固有能量分辨率QC结果";
            QCValueTable.LoadTableDataTemplateFile("..\\Config\\QCConfig\\IER\\IERValue.xml");
            ShareLibraryWPF.StyleChange.TextTextBlock(this);
        }

        /// <summary>
        /// The owning panel's Activity setter assigns this; while it is null, the handlers below do
        /// not reach the activity.
        /// </summary>
        public INovelActivity Activity { get; set; } = null;
        /// <summary>
        /// Must be set before UpdateChart runs, because the chart is built from this unit's results
        /// and curves.
        /// </summary>
        public NovelQCIERProcessUnit CurrentProcessUnit { get; set; } = null;

        /// <summary>
        /// Sends an empty command ID. It is not ReCalc, so it does not restart the calculation; it
        /// passes to UpdatePanel, which has no case for it, and then to the base handler.
        /// </summary>
        private void ChkDetector_Click(object sender, RoutedEventArgs e)
        {
            NovelGeneralActivity.NovelGeneralActivity generalActivity = Activity as NovelGeneralActivity.NovelGeneralActivity;
            if (null != generalActivity)
            {
                generalActivity.OnCustomPanelCommand("", null);
            }
        }

        /// <summary>
        /// Every text change stores the typed energy (0 when it is no number) and restarts the
        /// calculation step.
        /// </summary>
        private void A_Changed(object sender, TextChangedEventArgs e)
        {
            float.TryParse(AKeV.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out float fValue);
            fEnergyValueOfA = fValue;
            NovelQCDetIntrinsicEnergyResolutionActivity activity = Activity as NovelQCDetIntrinsicEnergyResolutionActivity;
            if (null != activity) activity.RestartStep(1, null);
        }

        private void B_Changed(object sender, TextChangedEventArgs e)
        {
            // Works like A_Changed for the second energy. Parsing uses the invariant culture with
            // NumberStyles.Float, so "122.5" gives 122.5 while "122,5" fails and stores 0, and
            // GetEnergyValue then reports the energies as unset.
            float.TryParse(BKeV.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out float fValue);
            fEnergyValueOfB = fValue;
            NovelQCDetIntrinsicEnergyResolutionActivity activity = Activity as NovelQCDetIntrinsicEnergyResolutionActivity;
            // RestartStep(1, ...) reruns the "Calc" step, so results follow the new energy.
            if (null != activity) activity.RestartStep(1, null);
        }


        /// <summary>
        /// Writes every result field into the QC table under fixed keys. Numbers use two decimals,
        /// so 0.12345 becomes "0.12", and the detector row joins a fixed label with nDetectorSn.
        /// </summary>
        public void UpdateResultsWidget(NovelQCIERResult results)
        {
            string strDet = "探测器" + results.nDetectorSn.ToString();

            QCValueTable.SetValueData("DetectorName", strDet);
            // DateTime.ToString() with no format argument follows the current culture.
            QCValueTable.SetValueData("QCTime", results.dtQC.ToString());
            QCValueTable.SetValueData("Isotope1Name", results.strIsotope1);
            QCValueTable.SetValueData("EnergyIsotope1", results.fEnergyValueOfA.ToString("0.00"));
            QCValueTable.SetValueData("Isotope2Name", results.strIsotope2);
            QCValueTable.SetValueData("EnergyIsotope2", results.fEnergyValueOfB.ToString("0.00"));
            QCValueTable.SetValueData("CenterPosIstope1", results.fPeakLocation_A.ToString("0.00"));
            QCValueTable.SetValueData("CenterPosIstope2", results.fPeakLocation_B.ToString("0.00"));
            QCValueTable.SetValueData("FWHMIsotope1", results.fFWHM_A.ToString("0.00"));
            QCValueTable.SetValueData("IERValue", results.fERi_A.ToString("0.00"));
            QCValueTable.SetValueData("KValue", results.fK.ToString("0.00"));
            QCValueTable.SetValueData("BValue", results.fB.ToString("0.00"));
        }


        public void UpdateChart()
        {
                // The isotope names come from the latest results and are used to name the two
                // curves.
                Isotope1Name = CurrentProcessUnit.DierResults.strIsotope1;
                Isotope2Name = CurrentProcessUnit.DierResults.strIsotope2;
                // Existing curves are removed first, so repeated refreshes do not stack curves.
                chartEnergySpectrum.RemoveAllCurves();

                NovelCurveStruct.NovelCurveChartInfo chartInfo = new NovelCurveStruct.NovelCurveChartInfo();
                chartInfo.CurveTitle = "能谱曲线";
                chartInfo.XTitle = "道址";
                chartInfo.YTitle = "Cnts";
                chartInfo.YMinValue = 0;
                chartInfo.XMinValue = 0;
                chartInfo.XScaleValue = 1000;
                chartInfo.XSecScaleValue = 500;

                List<NovelCurveStruct.NovelCurveInfo> NovelCurveInfos = new List<NovelCurveStruct.NovelCurveInfo>();



                NovelCurveStruct.NovelCurveInfo tmpCurveInfoUpper = new NovelCurveStruct.NovelCurveInfo();
                tmpCurveInfoUpper.CurveColor = Brushes.Red;
                tmpCurveInfoUpper.Name = Isotope1Name + "曲线";


                // The upper curve is drawn in red and the lower in pink. A curve that UpdateCurves
                // rejects is left out, so the chart may show one curve or none.
                CurveInfoItem upperData = CurrentProcessUnit.UpperInputCurvePointCollection;
                if (UpdateCurves(upperData, ref tmpCurveInfoUpper))
                {
                    NovelCurveInfos.Add(tmpCurveInfoUpper);
                }

                NovelCurveStruct.NovelCurveInfo tmpCurveInfoLow = new NovelCurveStruct.NovelCurveInfo();
                tmpCurveInfoLow.CurveColor = Brushes.Pink;
                tmpCurveInfoLow.Name = (Isotope2Name + "曲线");

                CurveInfoItem lowerData = CurrentProcessUnit.LowerInputCurvePointCollection;
                if (UpdateCurves(lowerData, ref tmpCurveInfoLow))
                {
                    NovelCurveInfos.Add(tmpCurveInfoLow);
                }

                chartEnergySpectrum.AddCurves(NovelCurveInfos, chartInfo);
        }

        /// <summary>
        /// Converts a two-dimensional curve into chart points. CurveData is copied raw into 64-bit
        /// unsigned values, 8 bytes each, laid out as interleaved x,y pairs. For example, 3 points
        /// give 6 values (48 bytes), and point j takes values 2j and 2j+1. Returns false and leaves
        /// curveInfo untouched for a null curve, null data or any dimension count other than 2.
        /// </summary>
        private bool UpdateCurves(CurveInfoItem curve, ref NovelCurveStruct.NovelCurveInfo curveInfo)
        {
            if (null == curve || 2 != curve.CurveDimensions || null == curve.CurveData)
            {
                return false;
            }

            List<PointC> pointC = new List<PointC>();
            ulong[] datas = new ulong[curve.NumberOfPoints * curve.CurveDimensions];

            Buffer.BlockCopy(curve.CurveData, 0, datas, 0, 8 * curve.NumberOfPoints * curve.CurveDimensions);

            for (int j = 0; j < curve.NumberOfPoints; ++j)
            {
                PointC oneData = new PointC();
                oneData.X = datas[j * 2];
                oneData.Y = datas[j * 2 + 1];
                pointC.Add(oneData);
            }

            curveInfo.CurvePointCollection = pointC;
            return true;
        }
    }
}
