using System;
using System.Windows;

namespace NovelQCDetIntrinsicEnergyResolutionActivityNS
{
    /// <summary>
    /// 固有能量分辨率QC的结果数据
    /// </summary>
    public class NovelQCIERResult
    {
        /// <summary>
        /// QC操作时间
        /// </summary>
        public DateTime  dtQC;
        /// <summary>
        /// 探测器的ID
        /// </summary>
        public int   nDetectorSn = 1;

        /// <summary>
        /// 采集时间
        /// </summary>
      public DateTime dtAcq;

        

        /// <summary>
        /// 同位素名称 A
        /// </summary>

        public string strIsotope1 = "";
        /// <summary>
        /// A的能量
        /// </summary>
        public float fEnergyValueOfA = 0.0f;
        /// <summary>
        /// 同位素名称 B
        /// </summary>
        public string strIsotope2 = "";
        /// <summary>
        /// B的能量
        /// </summary>
        public float fEnergyValueOfB = 0.0f;
        /// <summary>
        /// A峰的位置
        /// </summary>
        public float fPeakLocation_A = 0.0f;
        /// <summary>
        /// B峰的位置
        /// </summary>
        public float fPeakLocation_B = 0.0f;

        /// <summary>
        /// A峰的半高宽
        /// </summary>
        public float fFWHM_A = 0.0f;

        /// <summary>
        /// A峰的固有能量分辨率
        /// </summary>
        public float fERi_A = 0.0f;

        /// <summary>
        /// 该探测器的K值
        /// </summary>
        public float fK = 0.0f;
        /// <summary>
        /// 该探测器的B值
        /// </summary>
        public float fB = 0.0f;
    }
}
