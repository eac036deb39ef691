// Stand-in for the workstation's algorithm library. It runs the intrinsic energy resolution on
// the .par file that the caller writes and on the spectrum files that the .par names, and hands
// back six floats: peak A, peak B, FWHM A, resolution A, K and B.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace AlgorithCSWrapper
{
    public class St_AlgorithType
    {
        public string strDllName;
        public string strAlgorith;
        public string strParPath;
        public int nFinshCode;

        public St_AlgorithType(string strDllName, string strAlgorith, string strParPath, int nFinshCode)
        {
            this.strDllName = strDllName;
            this.strAlgorith = strAlgorith;
            this.strParPath = strParPath;
            this.nFinshCode = nFinshCode;
        }

        /// <summary>
        /// The folder, ending in a separator, where the callers write their .dat and .par files.
        /// </summary>
        public static string GetParamPath()
        {
            string strPath = Path.Combine(Path.GetTempPath(), "AlgorithmParam") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(strPath);
            return strPath;
        }
    }

    public static class AlgorithWrapper
    {
        private const int ERROR_CODE_CANNOTOPENPAR = 0x6080_0000;
        private const int ERROR_CODE_CANNOTOPENFILE = 0x6080_0001;
        private const int ERROR_CODE_CANNOTOPENDATAOFFSET = 0x6080_0002;
        private const int ERROR_CODE_CANNOTOPENNUMBERCHANNELS = 0x6080_0003;
        private const int OUTPUT_COUNT = 6;

        /// <summary>
        /// An algorithm's output buffer and how many bytes of it the last calculation filled.
        /// </summary>
        private class Algorithm
        {
            public IntPtr Output = Marshal.AllocHGlobal(OUTPUT_COUNT * sizeof(float));
            public int nOutSize = 0;
        }

        private static readonly Dictionary<IntPtr, Algorithm> m_dicAlgorithms = new Dictionary<IntPtr, Algorithm>();
        private static int m_nLastHandle = 0;

        public static IntPtr InitAlgorith(string strAlgorith, string strParam, string strDllName)
        {
            IntPtr handle = new IntPtr(++m_nLastHandle);
            m_dicAlgorithms[handle] = new Algorithm();
            return handle;
        }

        public static bool UnloadAlgorith(IntPtr handle)
        {
            Algorithm algorithm;
            if (!m_dicAlgorithms.TryGetValue(handle, out algorithm))
                return false;
            Marshal.FreeHGlobal(algorithm.Output);
            return m_dicAlgorithms.Remove(handle);
        }

        public static void UnloadDll()
        {
            foreach (IntPtr handle in m_dicAlgorithms.Keys.ToList())
                UnloadAlgorith(handle);
        }

        /// <summary>
        /// Returns 0 on success, else one of the error codes above.
        /// </summary>
        public static int Calculate(IntPtr handle, string strParPath, string strOutPath, int nFlag)
        {
            Algorithm algorithm = m_dicAlgorithms[handle];
            algorithm.nOutSize = 0;

            // Lines such as "EnergyValueOfA:= 140;"
            Dictionary<string, string> dicPar;
            try
            {
                dicPar = File.ReadAllLines(strParPath).Where(line => line.Contains(":="))
                    .ToDictionary(line => line.Substring(0, line.IndexOf(":=")).Trim(),
                                  line => line.Substring(line.IndexOf(":=") + 2).Trim().TrimEnd(';').Trim());
            }
            catch (IOException)
            {
                return ERROR_CODE_CANNOTOPENPAR;
            }

            long nOffset, nChannels;
            double dEnergyA, dEnergyB;
            if (!TryReadNumber(dicPar, "EnergyValueOfA", out dEnergyA) || !TryReadNumber(dicPar, "EnergyValueOfB", out dEnergyB))
                return ERROR_CODE_CANNOTOPENPAR;
            if (!long.TryParse(dicPar.GetValueOrDefault("RawFrameDataOffset"), NumberStyles.Integer, CultureInfo.InvariantCulture, out nOffset) || nOffset < 0)
                return ERROR_CODE_CANNOTOPENDATAOFFSET;
            if (!long.TryParse(dicPar.GetValueOrDefault("NumbOfChannels"), NumberStyles.Integer, CultureInfo.InvariantCulture, out nChannels) || nChannels <= 0)
                return ERROR_CODE_CANNOTOPENNUMBERCHANNELS;

            ulong[] countsA, countsB = null;
            int nRet = ReadSpectrum(dicPar.GetValueOrDefault("RawAEnergySpectrumPath", ""), nOffset, nChannels, out countsA);
            string strPathB = dicPar.GetValueOrDefault("RawBEnergySpectrumPath", "");
            if (nRet == 0 && strPathB.Length > 0)
                nRet = ReadSpectrum(strPathB, nOffset, nChannels, out countsB);
            if (nRet != 0)
                return nRet;

            double dPeakA, dFWHMA, dPeakB = 0;
            Peak(countsA, out dPeakA, out dFWHMA);
            // With one isotope, channel 0 stands for 0 keV.
            if (countsB != null)
                Peak(countsB, out dPeakB, out _);
            else
                dEnergyB = 0;

            double dK = (dEnergyA - dEnergyB) / (dPeakA - dPeakB);
            double dB = dEnergyA - dK * dPeakA;
            float[] results = { (float)dPeakA, (float)dPeakB, (float)dFWHMA, (float)(dFWHMA * dK / dEnergyA), (float)dK, (float)dB };
            Marshal.Copy(results, 0, algorithm.Output, OUTPUT_COUNT);
            algorithm.nOutSize = OUTPUT_COUNT * sizeof(float);
            return 0;
        }

        public static void GetOutput(IntPtr handle, ref IntPtr outBuffer, ref int nOutSize)
        {
            Algorithm algorithm = m_dicAlgorithms[handle];
            outBuffer = algorithm.Output;
            nOutSize = algorithm.nOutSize;
        }

        private static bool TryReadNumber(Dictionary<string, string> dicPar, string strKey, out double dValue)
        {
            return double.TryParse(dicPar.GetValueOrDefault(strKey), NumberStyles.Float, CultureInfo.InvariantCulture, out dValue);
        }

        /// <summary>
        /// nChannels little-endian UInt64 counts from byte nOffset on.
        /// </summary>
        private static int ReadSpectrum(string strPath, long nOffset, long nChannels, out ulong[] counts)
        {
            counts = null;
            byte[] data;
            try
            {
                data = File.ReadAllBytes(strPath);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                return ERROR_CODE_CANNOTOPENFILE;
            }
            if (nOffset > data.Length)
                return ERROR_CODE_CANNOTOPENDATAOFFSET;
            if (nOffset + 8 * nChannels > data.Length)
                return ERROR_CODE_CANNOTOPENNUMBERCHANNELS;
            counts = new ulong[nChannels];
            Buffer.BlockCopy(data, (int)nOffset, counts, 0, (int)(8 * nChannels));
            return 0;
        }

        /// <summary>
        /// The peak is the centre between the two half-maximum crossings around the highest
        /// channel, each interpolated linearly between channels; the FWHM is their distance.
        /// </summary>
        private static void Peak(ulong[] counts, out double dPeak, out double dFWHM)
        {
            int nMax = 0;
            for (int i = 1; i < counts.Length; i++)
            {
                if (counts[i] > counts[nMax])
                    nMax = i;
            }
            double dHalf = counts[nMax] / 2.0;
            int nLeft = nMax, nRight = nMax;
            while (nLeft > 0 && counts[nLeft] > dHalf)
                nLeft--;
            while (nRight < counts.Length - 1 && counts[nRight] > dHalf)
                nRight++;
            double dLeft = Crossing(counts, nLeft, nLeft + 1, dHalf);
            double dRight = Crossing(counts, nRight, nRight - 1, dHalf);
            dPeak = (dLeft + dRight) / 2;
            dFWHM = dRight - dLeft;
        }

        /// <summary>
        /// Where the counts cross dHalf between nOutside, at or below it, and the next channel
        /// nInside, above it; nOutside itself when it is not below dHalf (the spectrum's edge).
        /// </summary>
        private static double Crossing(ulong[] counts, int nOutside, int nInside, double dHalf)
        {
            if (counts[nOutside] >= dHalf)
                return nOutside;
            return nOutside + (dHalf - counts[nOutside]) * (nInside - nOutside) / ((double)counts[nInside] - counts[nOutside]);
        }
    }
}
