/*
 * Main display widget of the energy-resolution activity, with one sub-panel for each detector.
 * Setting Activity shares the activity with both sub-panels and binds each one to its detector's
 * process unit. The activity drives the display through UpdatePanel command IDs. It also asks this
 * widget which detectors to calculate and which isotope energies were typed. Show can switch
 * visibility from any thread.
 */
using NovelQCGeneralControl;
using NovelMedical.Curves.Plotter.Base;
using NovelProtocolInterface;
using System;
using System.CodeDom;
using System.Linq;

using System.Threading;
using System.Windows;
using System.Windows.Controls;
using NovelMedical.Curves.Common;
using DicomFileAPI;

namespace NovelQCDetIntrinsicEnergyResolutionActivityNS
{
    /// <summary>
    /// NovelQCIERPanel.xaml 的交互逻辑
    /// </summary>
    public partial class NovelQCIERPanel : UserControl, INovelActivityDisplayWidget
    {

        public NovelQCIERPanel()
        {
            InitializeComponent();
            QCIERDet1Panel.DetectorName = "探测器1";
            QCIERDet2Panel.DetectorName = "探测器2";
            ShareLibraryWPF.StyleChange.TextTextBlock(this);
        }

        private INovelActivity _activity = null;
        public INovelActivity Activity
        {
            get { return _activity; }
            set
            {
                // Order matters: the field must be set before UpdateProcessUnit, which reads it
                // back through the property.
                _activity = value;
                QCIERDet1Panel.Activity = _activity;
                QCIERDet2Panel.Activity = _activity;
                UpdateProcessUnit();
            }
        }

        public string Title { get; set; }

        public void Show(bool bShow)
        {
            // Off the UI thread, the change is queued with BeginInvoke and applied later, so
            // Visibility may not have changed yet when Show returns. Hidden keeps the control's
            // layout space, unlike Collapsed.
            if (Thread.CurrentThread != Dispatcher.Thread)
            {
                if (bShow)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.Visibility = System.Windows.Visibility.Visible;
                    }));
                }
                else
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.Visibility = System.Windows.Visibility.Hidden;
                    }));
                }
            }
            else
            {
                if (bShow)
                {
                    this.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        public void UpdatePanel(string updateContent = "")
        {
            // Only the three update IDs have a case; any other ID, including an empty one, does
            // nothing here.
            switch (updateContent)
            {
                case NovelQCDetIntrinsicEnergyResolutionActivity.ActivityCommandDefine.UpdateImage:
                    LoadImage();
                    break;
                case NovelQCDetIntrinsicEnergyResolutionActivity.ActivityCommandDefine.UpdateDet1QCResult:
                    UpdateDet1QCResults();
                    break;
                case NovelQCDetIntrinsicEnergyResolutionActivity.ActivityCommandDefine.UpdateDet2QCResult:
                    UpdateDet2QCResults();
                    break;
            }
        }

        private void LoadImage()
        {
            NovelQCDetIntrinsicEnergyResolutionActivity tmpActivity = Activity as NovelQCDetIntrinsicEnergyResolutionActivity;
            if (null == tmpActivity)
            {
                return;
            }

            // The viewer order matches the ListOriImageInst indices: the first detector's two
            // images, then the second detector's. The list must already hold four entries, which
            // step 0 fills before it sends UpdateImage; entries 1 and 3 may be null.
            NovelImageInterface.INovelGeneralImageViewController[] tmpImageViewController = new NovelImageInterface.INovelGeneralImageViewController[]
            {
                        QCIERDet1Panel.QCImagePanel1.ImageViewController,
                        QCIERDet1Panel.QCImagePanel2.ImageViewController,
                        QCIERDet2Panel.QCImagePanel1.ImageViewController,
                        QCIERDet2Panel.QCImagePanel2.ImageViewController,
            };

            for (int i = 0; i < tmpImageViewController.Count(); i++)
            {
                // Each viewer is cleared before the image is added, so repeated loads replace the
                // image rather than adding another.
                tmpImageViewController[i].ClearImageContainers();
                tmpImageViewController[i].AddImageContainer(tmpActivity.ListOriImageInst[i]);
            }

            // The charts are redrawn along with the images, from the process units bound in
            // UpdateProcessUnit.
            QCIERDet1Panel.UpdateChart();
            QCIERDet2Panel.UpdateChart();
        }

        private void UpdateDet1QCResults()
        {
            // Shows whatever the first unit holds in DierResults, whether or not a calculation has
            // run; step 0 also triggers this before any calculation.
            NovelQCIERResult results = QCIERDet1Panel.CurrentProcessUnit.DierResults;
            QCIERDet1Panel.UpdateResultsWidget(results);
        }

        private void UpdateDet2QCResults()
        {
            NovelQCIERResult results = QCIERDet2Panel.CurrentProcessUnit.DierResults;
            QCIERDet2Panel.UpdateResultsWidget(results);
        }

        public bool IsFirstDetSelected()
        {
            return QCIERDet1Panel.CalcDetector;
        }

        /// <summary>
        /// 获得指定探测器所选择的两个同位素的能量值
        /// </summary>
        /// <param name="det">探测器：1,2</param>
        /// <param name="fEnergyValueA">返回同位素A的能量值</param>
        /// <param name="fEnergyValueB">返回同位素B的能量值</param>
        public bool GetEnergyValue(int det, ref float fEnergyValueA, ref float fEnergyValueB)
        {
            // For detector 1 or 2, the outputs are always overwritten with the sub-panel's values.
            // The result is false when either value is 0, which is also what unparsable text
            // produces. Any other detector number leaves the outputs unchanged and returns false.
            if( det == 1)
            {
                fEnergyValueA = QCIERDet1Panel.fEnergyValueOfA;
                fEnergyValueB = QCIERDet1Panel.fEnergyValueOfB;
                return (!fEnergyValueA.Equals(0.0f) && !fEnergyValueB.Equals(0.0f));
            }
            else if (det == 2)
            {
                fEnergyValueA = QCIERDet2Panel.fEnergyValueOfA;
                fEnergyValueB = QCIERDet2Panel.fEnergyValueOfB;
                return (!fEnergyValueA.Equals(0.0f) && !fEnergyValueB.Equals(0.0f));
            }
            return false;
        }

        public bool IsSecondDetSelected()
        {
            return QCIERDet2Panel.CalcDetector;
        }

        private void UpdateProcessUnit()
        {
            // Does nothing unless the activity is the energy-resolution activity, and the
            // sub-panels then keep their previous units.
            NovelQCDetIntrinsicEnergyResolutionActivity tmpActivity = Activity as NovelQCDetIntrinsicEnergyResolutionActivity;
            if (null == tmpActivity)
            {
                return;
            }

            QCIERDet1Panel.CurrentProcessUnit = tmpActivity.Det1DIERProcessUnit;
            QCIERDet2Panel.CurrentProcessUnit = tmpActivity.Det2DIERProcessUnit;
        }
    }
}
