using System.Xml.Serialization;
using NovelPathHelper;

namespace NovelQCDetIntrinsicEnergyResolutionActivityNS
{
    /// <summary>
    /// 固有能量分辨率QC参数
    /// 
    /// 对应固有能量分辨率xml数据结构
    /// </summary>
    public class NovelQCIERParam
    {
        /// <summary>
        /// A能谱原始数据
        /// </summary>
        public string strRawAEnergySpectrumPath = "";
        /// <summary>
        /// B能谱原始数据
        /// </summary>
        public string strRawBEnergySpectrumPath = "";
        /// <summary>
        /// 能谱数据的通道数
        /// </summary>
        public int nNumberOfChannels = 4096;
        /// <summary>
        /// 能谱数据起始地址（手动输入时为0）
        /// </summary>
        public int nRawFrameDataOffset = 0;
        /// <summary>
        /// 放射源A的能量
        /// </summary>
        public float fEnergyValueOfA = 0.0f;
        /// <summary>
        /// 放射源B的能量
        /// </summary>
        public float fEnergyValueOfB = 0.0f;
        /// <summary>
        /// 能谱处理数据的上限
        /// </summary>
        public float fUpLine = 0.0f;
        /// <summary>
        /// 能谱处理数据的下限
        /// </summary>
        public float fDownLine = 0.0f;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor and works only on public fields
        /// like the ones above.
        /// </summary>
        public NovelQCIERParam() { }
    }

}
