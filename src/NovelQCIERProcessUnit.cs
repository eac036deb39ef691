/*
 * Runs the native intrinsic energy resolution algorithm for one detector. The constructor loads
 * the algorithm and keeps its handle until Release. SetInputData stores one or two NM instances,
 * the detector number, isotope names, acquisition time and energy curves. Calculate then picks
 * one-isotope or two-isotope preparation: the spectra are written to raw .dat files and a .par
 * file that points at them, the algorithm runs on the .par file, and six output floats are copied
 * into DierResults. Activity must be set before Calculate, because the energy values are read from
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlgorithCSWrapper;
using NovelProtocolInterface;
using NovelImageObjectNS;
using System.Runtime.InteropServices;
using DicomFileAPI;
using DicomFileAPI.NM;
using System.IO;
using System.Windows;
using System.Diagnostics;
using ShareLibraryWPF;
using Utils2020;

namespace NovelQCDetIntrinsicEnergyResolutionActivityNS
{
    /// <summary>
    /// 探头固有能量分辨率的计算类
    /// </summary>
    public class NovelQCIERProcessUnit
    {
        /// <summary>
        /// Must be a NovelQCDetIntrinsicEnergyResolutionActivity; any other object makes both
        /// Prepare methods return false.
        /// </summary>
        private INovelActivity _activity = null;

        public INovelActivity Activity
        {
            set { _activity = value; }
            get { return _activity; }
        }

        /// <summary>
        /// Detector number, 1 by default. SaveInputDataFile uses it to choose which energy spectrum
        /// to export.
        /// </summary>
        private int m_nDetNum = 1;
       
        private NovelInstance m_instUpperInput = null;
      
        private NovelInstance m_instLowerInput = null;

        /// <summary>
        /// 上曲线的曲线数据
        /// </summary>
        public CurveInfoItem UpperInputCurvePointCollection { get; set; }

        /// <summary>
        /// 下曲线的曲线数据
        /// </summary>
        public CurveInfoItem LowerInputCurvePointCollection { get; set; }

        //QCIER对象的参数，给算法用
        private NovelQCIERParam m_dierParam = new NovelQCIERParam();

        /// <summary>
        /// 是否为双核素数据
        /// </summary>
        public bool IsbDoubleISO { get; set; }

        //计算结果
        private NovelQCIERResult m_dierResults = new NovelQCIERResult();
        /// <summary>
        /// 计算结果的属性
        /// </summary>
        public NovelQCIERResult DierResults
        {
            get { return m_dierResults;}
        }

        //算法初始化参数
        private IntPtr m_Algorithm = IntPtr.Zero;
        /// <summary>
        /// strAlgorith and strDllName are passed to InitAlgorith, and nFinshCode is the return code
        /// that Calculate treats as success.
        /// </summary>
        St_AlgorithType st_AlgorithType = new St_AlgorithType("QualityControlIndex", "IntrinsicEnergyResolution", @"G://test//IntrinsicEnergyResolution.par", 0);

        private const int ERROR_CODE_CANNOTOPENPAR = 0x6080_0000;
        private const int ERROR_CODE_CANNOTOPENFILE = 0x6080_0001;
        private const int ERROR_CODE_CANNOTOPENDATAOFFSET = 0x6080_0002;
        private const int ERROR_CODE_CANNOTOPENNUMBERCHANNELS = 0x6080_0003;
        private const int ERROR_CODE_CANNOTOPENKENELSIZEFILE = 0x6080_0004;


        /// <summary>
        /// NovelQCIERProcessUnit
        /// </summary>
        public NovelQCIERProcessUnit()
        {
 
            System.Diagnostics.Debug.WriteLine("NovelQCIERProcessUnit Begin");

            // The handle is shared by Calculate and Release; after Release it is IntPtr.Zero.
            m_Algorithm = AlgorithWrapper.InitAlgorith(st_AlgorithType.strAlgorith, "", st_AlgorithType.strDllName);

            System.Diagnostics.Debug.WriteLine("NovelQCIERProcessUnit end");

        }

        /// <summary>
        /// NovelQCIERProcessUnit的资源释放函数
        /// </summary>
        public void Release()
        {
            AlgorithWrapper.UnloadAlgorith(m_Algorithm);

            m_Algorithm = IntPtr.Zero;

        }

        /// <summary>
        /// 双核素时是一个核素输入
        /// </summary>
        /// <param name="instUpperInput"></param>
        /// <param name="instLowerInput"></param>
        public void SetInputData(NovelInstance instUpperInput, NovelInstance instLowerInput, int nDetNum)
        {
            m_instUpperInput = instUpperInput;
            m_instLowerInput = instLowerInput;
            // Two-isotope mode needs both instances; with only the upper one, Calculate takes the
            // one-isotope path.
            IsbDoubleISO = (m_instUpperInput != null && m_instLowerInput != null);
            m_nDetNum = nDetNum;
            m_dierResults.nDetectorSn = m_nDetNum;

            // strIsotope is reused for the second lookup. When the lower instance is null it keeps
            // the upper value, so strIsotope2 equals strIsotope1.
            string strIsotope = "";
            ShareLibraryWPF.DcmFun.GetIsotopHalfLifeToS(m_instUpperInput, ref strIsotope);
            m_dierResults.strIsotope1 = strIsotope;
            if (m_instLowerInput != null)
                ShareLibraryWPF.DcmFun.GetIsotopHalfLifeToS(m_instLowerInput, ref strIsotope);
            m_dierResults.strIsotope2 = strIsotope;


            // The QC time is always taken from the upper instance.
            m_dierResults.dtQC = utils.getAcquisitionDateTime(m_instUpperInput); 


            CurveInfoItem cii = new CurveInfoItem();
            //上探头能量曲线   
            if (utils.getEnergyCurve(m_instUpperInput, m_nDetNum, ref cii))
            {
                UpperInputCurvePointCollection = cii;
            }
            //下探头能量曲线
            if (utils.getEnergyCurve(m_instLowerInput, m_nDetNum, ref cii))
            {
                LowerInputCurvePointCollection = cii;
            }
        }

        /// <summary>
        /// 计算函数
        /// </summary>
        public bool Calculate()
        {
            string strParFilePath = "";
            // Both Prepare methods receive m_dierParam by ref and also return the .par path that
            // the algorithm is run with.
            if (IsbDoubleISO)
            {
                if (!PrepareParamforDoubleISO(ref m_dierParam, ref strParFilePath))
                    return false;
            }
            else
            {
                if (!PrepareParamforOneISO(ref m_dierParam, ref strParFilePath))
                    return false;
            }

            int nRet = AlgorithWrapper.Calculate(m_Algorithm, strParFilePath, "", 0);

            // Any return code other than nFinshCode fails before output is read, and the previous
            // results stay as they were.
            if (st_AlgorithType.nFinshCode != nRet)
            {
                return false;
            }

            // The algorithm is expected to return exactly six floats, which is 6 × 4 = 24 bytes.
            // Any other size leaves the results unchanged and returns false.
            int outDataSize = 6;
            IntPtr outbuff = IntPtr.Zero;
            float[] arrResult = new float[outDataSize];
            int nExpectedSize = Marshal.SizeOf<float>(arrResult[0]) * outDataSize;
            int nOutSize = 0;
            AlgorithWrapper.GetOutput(m_Algorithm, ref outbuff, ref nOutSize);

            bool bResult = false;
            if (nOutSize == nExpectedSize)
            {
                // Fixed output order: peak A, peak B, FWHM of A, energy resolution of A, then K
                // and B.
                Marshal.Copy(outbuff, arrResult, 0, outDataSize);
                m_dierResults.fPeakLocation_A = arrResult[0];
                m_dierResults.fPeakLocation_B = arrResult[1];
                m_dierResults.fFWHM_A = arrResult[2];
                m_dierResults.fERi_A = arrResult[3];
                m_dierResults.fK = arrResult[4];
                m_dierResults.fB = arrResult[5];
                // The nuclide energies are not in the algorithm output, so they are copied from
                // the parameters used for this run.
                m_dierResults.fEnergyValueOfA = m_dierParam.fEnergyValueOfA;
                m_dierResults.fEnergyValueOfB = m_dierParam.fEnergyValueOfB;
                bResult = true;
            }
            return bResult;
        }
        /// <summary>
        /// 准备双核素数据
        /// </summary>
        /// <param name="param"></param>
        /// <param name="strParFilePath"></param>
        /// <returns></returns>
        public bool PrepareParamforDoubleISO(ref NovelQCIERParam param, ref string strParFilePath)
        {
            if ((m_instUpperInput == null) || (m_instLowerInput == null))
            {
                return false;
            }

            // The two .dat files and the .par file share one 17-digit millisecond timestamp
            // prefix, which keeps each run's files together and gives them fresh names;
            // SaveInputDataFile refuses to write over an existing file.
            string strFilePath = St_AlgorithType.GetParamPath();//默认的相对目录

            string strTimeStamp = System.DateTime.Now.ToString("yyyyMMddHHmmssfff");

            param.strRawAEnergySpectrumPath = strFilePath + strTimeStamp + "Upper.dat";

            param.strRawBEnergySpectrumPath = strFilePath + strTimeStamp + "Lower.dat";

            param.nRawFrameDataOffset = 0;

            NovelQCDetIntrinsicEnergyResolutionActivity myActivity = Activity as NovelQCDetIntrinsicEnergyResolutionActivity;
            if (myActivity == null)
                return false;
            // The activity supplies the standard energies of nuclides A and B for this detector;
            // failure stops before any file is written.
            if (!myActivity.GetEnergyValue(m_nDetNum, ref param.fEnergyValueOfA, ref param.fEnergyValueOfB))
                return false;

            // When called from Calculate, param is a ref to m_dierParam, so this reads the path
            // set just above.
            if (!SaveInputDataFile(m_dierParam.strRawAEnergySpectrumPath, m_instUpperInput, ref param))
            {
                return false;
            }

            // This call overwrites param.nNumberOfChannels, so the .par file gets the channel
            // count of the lower spectrum.
            if (!SaveInputDataFile(m_dierParam.strRawBEnergySpectrumPath, m_instLowerInput, ref param))
            {
                return false;
            }

            // The .par file is written last, after both spectrum files exist.
            strParFilePath = strFilePath + strTimeStamp + ".par";

            // Without the .par file, for example with a missing template, there is nothing to run.
            if (!NovelQCIERParam_InputFile.SaveIER_InputFile(strParFilePath, param))
                return false;

            return true;
        }

        /// <summary>
        /// 准备单核素数据
        /// </summary>
        /// <param name="param"></param>
        /// <param name="strParFilePath"></param>
        /// <returns></returns>
        public bool PrepareParamforOneISO(ref NovelQCIERParam param, ref string strParFilePath)
        {
            if (m_instUpperInput == null)
            {
                return false;
            }

            string strFilePath = St_AlgorithType.GetParamPath();//默认的相对目录
            string strTimeStamp = System.DateTime.Now.ToString("yyyyMMddHHmmssfff");

            // Only spectrum A is exported, from the upper instance, and strRawBEnergySpectrumPath
            // is not assigned here.
            param.strRawAEnergySpectrumPath = strFilePath + strTimeStamp + "Upper.dat";
            param.nRawFrameDataOffset = 0;

            NovelQCDetIntrinsicEnergyResolutionActivity myActivity = Activity as NovelQCDetIntrinsicEnergyResolutionActivity;
            if (myActivity == null)
                return false;
            // Both energies are fetched even though only one spectrum is exported.
            if (!myActivity.GetEnergyValue(m_nDetNum, ref param.fEnergyValueOfA, ref param.fEnergyValueOfB))
                return false;

            if (!SaveInputDataFile(param.strRawAEnergySpectrumPath, m_instUpperInput, ref param))
            {
                return false;
            }

            strParFilePath = strFilePath + strTimeStamp + ".par";

            if (!NovelQCIERParam_InputFile.SaveIER_InputFile(strParFilePath, param))
                return false;

            return true;
        }

        /// <summary>
        /// Writes one energy spectrum of inst to strFilePath as raw 64-bit counts, with no header,
        /// and sets param.nNumberOfChannels. It returns true only when a spectrum was written.
        /// </summary>
        private bool SaveInputDataFile(string strFilePath, NovelInstance inst, ref NovelQCIERParam param)
        {
            if (strFilePath.Length == 0)
            {
                return false;
            }

            // The instance's detector list decides which spectrum is used. A single-detector
            // instance always gives nNMInstanceDetNumber 1.
            List<NMDetectorItem> listNMDetectorItem = inst.nMDetectorModule.listDetectorInfoSQ;
            int nNMInstanceDetNumber = m_nDetNum;
            if (listNMDetectorItem.Count == 1)
            {
                nNMInstanceDetNumber = 1;
            }
            int iNMInstanceDetNumberStart = 0;
            // For detector 2 in a two-detector instance, the first energy spectrum is skipped;
            // only energy spectra are counted, not the other curve items.
            if (listNMDetectorItem.Count == 2 && m_nDetNum == 2)
            {
                iNMInstanceDetNumberStart = 1;
            }

            IDicomFileNMBase nmFile = inst?.DcmFileObj as IDicomFileNMBase;
            if (nmFile == null)
                return false;

            List<CurveInfoItem> CurveInfoSQ = nmFile.fodicomNMNovelAcqModel.GetCurveInfoSQ();

            bool bIsFind = false;
            int nSpectrumIndex = 0;

            //生成能谱文件
            if (!File.Exists(strFilePath) && CurveInfoSQ != null)
            {
                using (BinaryWriter bw = new BinaryWriter(File.Open(strFilePath, FileMode.Create)))
                {
                    for (int i = 0; i < CurveInfoSQ.Count; i++)
                    {
                        CurveInfoItem item = CurveInfoSQ[i];

                        if (item != null)
                        {
                            // Only 2-dimensional items whose label contains "EnergySpectrum" and
                            // that carry data count as spectra.
                            if (item.CurveLabel.Contains("EnergySpectrum") && item.CurveDimensions == 2 && item.CurveData != null)
                            {
                                // nSpectrumIndex counts matching spectra only. With a start of 1,
                                // the first spectrum (index 0) is skipped and the second is
                                // exported.
                                if (nSpectrumIndex++ < iNMInstanceDetNumberStart)
                                    continue;
                                param.nNumberOfChannels = item.NumberOfPoints;

  
                                // The filter makes this always 2, so each point is stored as two
                                // UInt64 values and the count is the second one. Channel 3, for
                                // example, is read from element 3 × 2 + 1 = 7.
                                int nCurveFactor = item.CurveDimensions;//二维曲线为2，一维曲线为1
                                UInt64[] tmpCounts = new UInt64[param.nNumberOfChannels];

                                //动态曲线的二维数据
                                UInt64[] item_data_ulong = new UInt64[param.nNumberOfChannels * nCurveFactor];
                                // CurveData must hold at least 8 × channels × 2 bytes, for example
                                // 8192 bytes for 512 channels.
                                Buffer.BlockCopy(item.CurveData, 0, item_data_ulong, 0, 8 * param.nNumberOfChannels * nCurveFactor);
                                //取出静态能谱数据
                                for (int tmpIndex = 0; tmpIndex < param.nNumberOfChannels; tmpIndex++)
                                {
                                    tmpCounts[tmpIndex] = item_data_ulong[tmpIndex * nCurveFactor + (nCurveFactor-1)];
                                }
                                //从数组到BLOB的处理 64位的数据算64位  32位的数据算32位
                                byte[] buffer_write = new byte[param.nNumberOfChannels * 8];
                                Buffer.BlockCopy(tmpCounts, 0, buffer_write, 0, buffer_write.Length);
                                bw.Write(buffer_write);

                                bIsFind = true;
                                // Only the first selected spectrum is written; later matches are
                                // ignored.
                                break;
                            }
                        }
                    }
                }

                // If no spectrum matched, the empty file just created is removed.
                if (!bIsFind)
                    File.Delete(strFilePath);
                // On success the file holds the spectrum, and on failure it has just been deleted.
                return bIsFind;
            }
            else
            {
                return false;
            }
        }

    }
}
