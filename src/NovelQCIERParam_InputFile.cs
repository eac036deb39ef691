/*
 * Fills in an algorithm parameter file by copying a fixed template line by line. Each template
 * line is trimmed of spaces and tested against the keys in QC_IER_SETTING_STRING. A line that
 * starts with a key is replaced by that key, the matching value from NovelQCIERParam and a closing
 * ";". Any other line is copied unchanged. The index returned by the key search is cast straight
 * to QC_IER_SETTING, so the enum values and the array positions must stay in step.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using NovelPathHelper;
using System.Diagnostics;

namespace NovelQCDetIntrinsicEnergyResolutionActivityNS
{
    /// <summary>
    /// 将固有能量分辨率参数保存到文件中
    /// </summary>
    public class NovelQCIERParam_InputFile
    {
        /// <summary>
        /// 固有能量分辨率参数文件，模板参数
        /// </summary>
        public static readonly string[] QC_IER_SETTING_STRING = new string[] { "RawAEnergySpectrumPath:= ", 
                                                                               "RawBEnergySpectrumPath:= ", 
                                                                               "NumbOfChannels:= ", 
                                                                               "RawFrameDataOffset:= ", 
                                                                               "EnergyValueOfA:= ", 
                                                                               "EnergyValueOfB:= ", 
                                                                               "UpLine:= ", 
                                                                               "DownLine:= " 
                                                                             };


        /// <summary>
        /// Each value equals the position of its key in QC_IER_SETTING_STRING, and
        /// SaveIER_InputFile relies on that when it casts a found index to this enum.
        /// QC_IER_TOTAL_NUMBER comes out as 8, which is the array length.
        /// </summary>
        public enum QC_IER_SETTING
        {
            QC_IER_RAW_A_ENERGYSPECTRUMPATH = 0,     // ReadDAT.IntegratedData.IntegratedData[1].EnergySpectrum[0],
            QC_IER_RAW_B_ENERGYSPECTRUMPATH = 1,     // ReadDAT.IntegratedData.IntegratedData[1].EnergySpectrum[1],
            QC_IER_NUMBER_CHANNELS = 2,              // 数组长度，能谱的道数
            QC_IER_RAWFRAMEDATA_OFFSET = 3,          // 数据从哪开始，默认为 0
            QC_IER_ENERGYVALUE_A = 4,                // 能量值，来自 实际核素A的标准能量值
            QC_IER_ENERGYVALUE_B = 5,                // 能量值，来自 实际核素B的标准能量值
            QC_IER_UPLINE_ONE = 6,                   // 上水平线能峰半极值
            QC_IER_DOWNLINE_ONE = 7,                 // 下水平线能峰半极值
            QC_IER_TOTAL_NUMBER,                     // 保存条目数量 本参数文件的参数 C# 中的用意是为了方便取其长度。
        };

        /// <summary>
        /// 将固有能量分辨率参数保存到文件中
        /// </summary>
        /// <param name="strFilePath">参数保存的完整的路径</param>
        /// <param name="param">参数的值</param>
        /// <returns>存储成功：true  存储失败：false</returns>
        public static bool SaveIER_InputFile(string strFilePath, NovelQCIERParam param)
        {
            // The template is always IntrinsicEnergyResolution_Template.par in the NEMA templates
            // folder, joined with a backslash. Only its lines are rewritten; the set of lines and
            // their order come from the template.
            string strTemplateFilePath = AlgorithmHelper.AlgorithmNEMA_TemplatesPath + @"\IntrinsicEnergyResolution_Template.par";

            string strTmpContent;

            // With no template, false is returned before any output file is created.
            if (!File.Exists(strTemplateFilePath))
            {
                Debug.WriteLine("固有能量分辨率模板参数文件不存在，读取路径为：" + strTemplateFilePath);
                return false;
            }

            // Any read or write exception is logged and turned into false, and the output file may
            // be left partly written.
            try
            {
                //using用于读取模板参数文件和生成的参数文件。
                using (StreamReader sr = new StreamReader(strTemplateFilePath, Encoding.Default))
                {
                    // The output is opened over strFilePath, so an existing file at that path is
                    // replaced.
                    using (StreamWriter sw = new StreamWriter(strFilePath))
                    {
                        strTmpContent = "";
                        while (!sr.EndOfStream)
                        {
                            bool bIsFind = false;

                            strTmpContent = sr.ReadLine();
                            // Only spaces are trimmed, so a line indented with tabs will not match
                            // any key and is copied as it is.
                            string line = strTmpContent.Trim(new char[] { ' ' });

                            // A match needs the trimmed line to begin with the whole key,
                            // including the trailing space after ":=". For example,
                            // "NumbOfChannels:= 512;" gives index 2, and the text after the key on
                            // that line is dropped.
                            int nIndex = Array.FindIndex(QC_IER_SETTING_STRING, 0, str => line.Contains(str) && line.StartsWith(str));

                            if (nIndex != -1)
                            {
                                bIsFind = true;

                                //参数设定项
                                sw.Write(QC_IER_SETTING_STRING[nIndex]);

                                // nIndex can only be 0 to 7 here, so every key has a case and
                                // default is never reached.
                                switch ((QC_IER_SETTING)nIndex)
                                {
                                    case QC_IER_SETTING.QC_IER_RAW_A_ENERGYSPECTRUMPATH:
                                        sw.Write(param.strRawAEnergySpectrumPath);
                                        break;
                                    case QC_IER_SETTING.QC_IER_RAW_B_ENERGYSPECTRUMPATH:
                                        sw.Write(param.strRawBEnergySpectrumPath);
                                        break;
                                    case QC_IER_SETTING.QC_IER_NUMBER_CHANNELS:
                                        sw.Write(param.nNumberOfChannels);
                                        break;
                                    case QC_IER_SETTING.QC_IER_RAWFRAMEDATA_OFFSET:
                                        sw.Write(param.nRawFrameDataOffset);
                                        break;
                                    case QC_IER_SETTING.QC_IER_ENERGYVALUE_A:
                                        sw.Write(param.fEnergyValueOfA);
                                        break;
                                    case QC_IER_SETTING.QC_IER_ENERGYVALUE_B:
                                        sw.Write(param.fEnergyValueOfB);
                                        break;
                                    case QC_IER_SETTING.QC_IER_UPLINE_ONE:
                                        sw.Write(param.fUpLine);
                                        break;
                                    case QC_IER_SETTING.QC_IER_DOWNLINE_ONE:
                                        sw.Write(param.fDownLine);
                                        break;
                                    default:
                                        break;
                                }
                                //结束字符';'
                                sw.Write(";\n");
                            }

                            // Unmatched lines keep their leading spaces, because the untrimmed
                            // strTmpContent is written.
                            if (!bIsFind)
                            {
                                sw.WriteLine(strTmpContent);
                            }
                        }

                        sw.Flush();
                        sw.Close();
                        sr.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("读写固有能量分辨率参数文件错误，异常信息为：" + ex.ToString());
                return false;
            }
            return true;
        }
    }
}
