/*
 * Defines a quality-control activity that measures intrinsic energy resolution for two detectors,
 * and the factory that creates it by class name. The activity runs two ordered steps. Step 0
 * collects four input instances, gives the first pair to the first detector's process unit and the
 * second pair to the second, and asks the panel to refresh. Step 1 calculates each detector whose
 * sub-panel is ticked. Panel commands come back through OnCustomPanelCommand: a recalculation
 * request restarts step 1, and other IDs go to the panel for display. Init wires the panel and
 * units, and Uninit releases them.
 */
using System.Collections.Generic;
using AlgorithCSWrapper;
using DicomFileAPI;
using NovelGeneralActivity;
using NovelGeneralCreatorNS;
using NovelImageObjectNS;
using NovelPathHelper;
using NovelProtocolInterface;
using System;
using System.IO;
using System.Windows;
using NovelLogManagement;
using NovelMedical.Curves.Common;


namespace NovelQCDetIntrinsicEnergyResolutionActivityNS
{
    internal class NovelGFCreator : INovelGeneralCreator
    {
        /// <summary>
        /// The setter discards its value, so the list always reports the one supported class name.
        /// </summary>
        public string[] GFClassList
        {
            get
            {
                return SupportClassNames;
            }
            set
            {
            }
        }

        private string[] SupportClassNames =
        {
            "NovelQCDetIntrinsicEnergyResolutionActivity"
        };


        /// <summary>
        /// Returns null for any name other than the single supported activity name, so an unknown
        /// name raises no exception here.
        /// </summary>
        public object CreateObject(string strClassName)
        {
            object obj = null;
            switch (strClassName)
            {
                case "NovelQCDetIntrinsicEnergyResolutionActivity":

                    obj = new NovelQCDetIntrinsicEnergyResolutionActivity();
                    break;
            }
            return obj;
        }
    }

    public class NovelQCDetIntrinsicEnergyResolutionActivity : NovelGeneralActivity.NovelGeneralActivity
    {
        public override string ActivityName
        {
            get { return "NovelQCDetIntrinsicEnergyResolutionActivity"; }
        }

        // 输入数据
        List<NovelInstance> m_listOriImageInst = new List<NovelInstance>();
        /// <summary>
        /// Holds the input instances in Inputers order: 0 and 1 for the first detector, 2 and 3 for
        /// the second. Entries for absent inputs are null. The panel indexes this list directly
        /// when it loads images.
        /// </summary>
        public List<NovelInstance> ListOriImageInst
        {
            get { return m_listOriImageInst; }
        }

        private NovelQCIERProcessUnit m_dierFirstDetProcessUnit = new NovelQCIERProcessUnit();                      //第一个探测器（上）作为过程对象
        /// <summary>
        /// The panel reads this to bind its first detector sub-panel to this unit;
        /// Det2DIERProcessUnit does the same for the second.
        /// </summary>
        public NovelQCIERProcessUnit Det1DIERProcessUnit
        {
            get { return m_dierFirstDetProcessUnit; }
        }

        private NovelQCIERProcessUnit m_dierSecondDetProcessUnit = new NovelQCIERProcessUnit();                    //第二个探测器（下）作为过程对象
        public NovelQCIERProcessUnit Det2DIERProcessUnit
        {
            get { return m_dierSecondDetProcessUnit; }
        }


        /// <summary>
        /// Steps are registered in index order, so "LoadImage" is step 0 and "Calc" is step 1.
        /// DataProcessingStep switches on these indices, and RestartStep(1, ...) targets the second
        /// one.
        /// </summary>
        public NovelQCDetIntrinsicEnergyResolutionActivity() : base()
        {
            _activityProcessingStep.Add(new ActivityProcessingStep("LoadImage"));
            _activityProcessingStep.Add(new ActivityProcessingStep("Calc"));
        }

        public override int Init()
        {
            // The panel and the unit back-references are set up only when base initialisation
            // returns 0. Any other code is passed back unchanged.
            int i = base.Init();
            if (i == 0)
            {
                _ActivityDisplayWidget = new NovelQCIERPanel();
                // Setting Activity on the panel also hands both detector units to its sub-panels,
                // so the units must already exist; the field initialisers create them.
                _ActivityDisplayWidget.Activity = this;
                m_dierFirstDetProcessUnit.Activity = this;
                m_dierSecondDetProcessUnit.Activity = this;
            }
            return i;
        }

        public override void Uninit()
        {
            // Base teardown runs first, then both units are released, and the algorithm wrapper is
            // unloaded last.
            base.Uninit();
            if (null != m_dierFirstDetProcessUnit) m_dierFirstDetProcessUnit.Release();
            if (null != m_dierSecondDetProcessUnit) m_dierSecondDetProcessUnit.Release();
            AlgorithWrapper.UnloadDll();
        }

        /// <summary>
        /// 获得第一个参数对应探测器的能量值
        /// </summary>
        /// <param name="det">探测器编号：1,2</param>
        /// <param name="fEnergyValueA">同位素A的能量值</param>
        /// <param name="fEnergyValueB">同位素B的能量值</param>
        public bool GetEnergyValue(int det, ref float fEnergyValueA, ref float fEnergyValueB)
        {
            // Returns false when there is no panel or the panel is not the expected type.
            // Otherwise it returns the panel's answer, which is false when either energy is zero.
            if (null == _ActivityDisplayWidget) return false;
            NovelQCIERPanel qcIERPanel = _ActivityDisplayWidget as NovelQCIERPanel;
            if (null != qcIERPanel) return qcIERPanel.GetEnergyValue(det, ref fEnergyValueA, ref fEnergyValueB);
            return false;
        }

        protected override int DataProcessingStep()
        {
            NovelLog.WriteLog("NovelMedicalStation", " DetIntrinsicEnergyResolution Activity",
               $"DataProcessingStep:: begin",
               new object[] { });
            // The step index selects one of the steps registered in the constructor. Any other
            // index falls through to the base call.
            switch (_currentProcessingStepIndex)
            {
                case 0:
                    {
                        // Step 0 needs exactly four inputs, and inputs 0 and 2, the first input of
                        // each detector, must carry data; inputs 1 and 3 may be empty. When these
                        // checks fail, the step does nothing and continues to the base call.
                        if (4 != Inputers.Count) break;
                        if (null == Inputers[0].DataSource) break;
                        if (null == Inputers[2].DataSource) break;
                        // The list is filled only while its count differs from the input count.
                        // Rerunning step 0 after a successful load therefore keeps the instances
                        // already gathered and sends no refresh.
                        if (m_listOriImageInst.Count != Inputers.Count)
                        {
                            for (int i = 0; i < Inputers.Count; i++)
                            {
                                if (null != Inputers[i].DataSource)
                                {
                                    // A data body that is not a NovelInstance becomes null through
                                    // the as cast and is stored as null.
                                    NovelInstance tmpInstance = Inputers[i].DataSource.DataBody as NovelInstance;
                                    m_listOriImageInst.Add(tmpInstance);
                                }
                                else
                                    m_listOriImageInst.Add(null);
                            }

                            // The third argument tells the two units apart: 1 for the first unit,
                            // 2 for the second.
                            m_dierFirstDetProcessUnit.SetInputData(m_listOriImageInst[0], m_listOriImageInst[1], 1);
                            m_dierSecondDetProcessUnit.SetInputData(m_listOriImageInst[2], m_listOriImageInst[3], 2);
                            // Each refresh command goes through OnCustomPanelCommand, which
                            // forwards it to the panel's UpdatePanel.
                            OnCustomPanelCommand(ActivityCommandDefine.UpdateImage, null);
                            OnCustomPanelCommand(ActivityCommandDefine.UpdateDet1QCResult, null);
                            OnCustomPanelCommand(ActivityCommandDefine.UpdateDet2QCResult, null);
                        }
                        break;
                    }

                case 1:
                {
                    NovelQCIERPanel qcIERPanel = _ActivityDisplayWidget as NovelQCIERPanel;
                    if (null == qcIERPanel) break;
                    // A detector is calculated only when its sub-panel's flag is set. If the first
                    // detector's calculation fails, the code leaves the switch at once, so the
                    // second detector is not calculated in that pass. A successful calculation is
                    // followed by a result refresh.
                    if (qcIERPanel.IsFirstDetSelected())
                    {
                        if (false == m_dierFirstDetProcessUnit.Calculate())
                            break;
                        OnCustomPanelCommand(ActivityCommandDefine.UpdateDet1QCResult, null);
                    }
                    if (qcIERPanel.IsSecondDetSelected())
                    {
                        if (false == m_dierSecondDetProcessUnit.Calculate())
                            break;
                        OnCustomPanelCommand(ActivityCommandDefine.UpdateDet2QCResult, null);
                    }
                    break;
                }
            }

            // The base step logic runs in every case, including when a guard above broke out
            // early.
            return base.DataProcessingStep();
        }

        public override int OnCustomPanelCommand(string strCommandID, object value)
        {
            
            // ReCalc reruns the calculation step (index 1) and is not passed to the panel. Every
            // other ID reaches UpdatePanel, including the empty one sent by the detector
            // checkboxes, and UpdatePanel ignores IDs it does not know. All IDs then go to the
            // base handler.
            if (strCommandID == ActivityCommandDefine.ReCalc_Command)
            {
                RestartStep(1, null);
            }

            if (strCommandID != ActivityCommandDefine.ReCalc_Command)
            {
                this.ActivityDisplayWidget.UpdatePanel(strCommandID);
            }
            return base.OnCustomPanelCommand(strCommandID, value);
        }

        /// <summary>
        /// These command IDs are shared between the activity and UpdatePanel's switch, so the
        /// strings must match on both sides.
        /// </summary>
        internal class ActivityCommandDefine
        {
            public const string UpdateImage = "Update_Image";
            public const string UpdateDet1QCResult = "Update_Det1QCResult";
            public const string UpdateDet2QCResult = "Update_Det2QCResult";
            public const string ReCalc_Command = "ReCalc";
        }


        /// <summary>
        /// Reads two spectra from a binary file. It scans the stream byte by byte for a fixed
        /// four-byte marker, skips a 16-byte header after each match, and then reads 2048 records.
        /// Each record is a 4-byte channel id and a 4-byte count, both read as Int32 in
        /// BitConverter's platform byte order. Scanning stops once two spectra have been read.
        /// </summary>
        private List<List<PointC>> GetEnergy(string strPath)
        {
            List<List<PointC>> tmpResults = new List<List<PointC>>();

            using (BinaryReader tmpBinaryReader = new BinaryReader(File.Open(strPath, FileMode.Open)))
            {
                int tmpIndex = 0;
                while (true)
                {
                    // The marker bytes are tested one after another. A mismatch at any stage
                    // leaves the bytes read so far consumed, and the check restarts with the next
                    // byte.
                    if (1 == tmpBinaryReader.ReadByte())
                    {
                        if (80 == tmpBinaryReader.ReadByte())
                        {
                            if (0 == tmpBinaryReader.ReadByte())
                            {
                                if (48 == tmpBinaryReader.ReadByte())
                                {
                                    byte[] tmpHead = tmpBinaryReader.ReadBytes(16);

                                    List<PointC> tmpPoints = new List<PointC>();

                                    for (int i = 0; i < 2048; i++)
                                    {

                                        PointC tmpData = new PointC();

                                        byte[] tmpId = tmpBinaryReader.ReadBytes(4);
                                        byte[] tmpValue = tmpBinaryReader.ReadBytes(4);

                                        tmpData.X = BitConverter.ToInt32(tmpId, 0);
                                        // The count is read as an integer and widened to double
                                        // for the curve point.
                                        tmpData.Y = Convert.ToDouble(BitConverter.ToInt32(tmpValue, 0));

                                        tmpPoints.Add(tmpData);
                                    }

                                    tmpResults.Add(tmpPoints);
                                    tmpIndex++;
                                }

                            }
                        }
                    }

                    if (tmpIndex >= 2)
                    {
                        break;
                    }
                }

            }

            return tmpResults;
        }
    }
}
