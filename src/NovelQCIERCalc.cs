/*
 * Spectrum arithmetic for the energy-resolution check. It finds the highest count in a channel
 * window and measures a peak's full width at half maximum by linear interpolation. It then turns
 * that width into an energy resolution using two known isotope energies and their peak channels.
 * The class keeps no state between calls.
 */
namespace NovelQCDetIntrinsicEnergyResolutionActivityNS
{
    public class NovelQCIERCalc
    {
        /// <summary>
        /// Returns the highest count in channels nLow up to but not including nHigh, not the
        /// channel where it occurs; note that nHigh is the first argument. Returns -1 when either
        /// bound exceeds the array length or the window is empty.
        /// </summary>
        public double Calc_Peak(ref double[] energy, int nHigh, int nLow)
        {
           double peak = -1;
           
            if (energy.Length < nLow || energy.Length < nHigh)
                return peak;
            for (int i = nLow; i < nHigh; i++)
            {
                if (energy[i] > peak)
                {
                    peak = energy[i];
                }
            }
            return peak;
        }

        /// <summary>
        /// Halves the count at nPeakPos and walks outward on each side to the first channel at or
        /// below that level, interpolating between neighbours. For counts {0, 2, 10} with peak 2,
        /// the half level is 5 and the left crossing is (5-2)/(10-2)+1 = 1.375. Returns right minus
        /// left in channels and sets dPeak to their midpoint. If a side has no crossing, it returns
        /// -1 and dPeak stays at nPeakPos.
        /// </summary>
        public double Calc_FWHM(ref double[] energy, int nPeakPos, out double dPeak)
        {
            dPeak = nPeakPos;

            int l = energy.Length;

            double value = energy[nPeakPos] / 2;

            //左边界
            double Lvalue = 0;
            bool LValueF = false;
            for (int l_index = nPeakPos; l_index >= 0; l_index--)
            {
                if (energy[l_index] == value)
                {
                    Lvalue = l_index;
                    LValueF = true;
                    break;
                }
                if (energy[l_index] < value && l_index < l - 1)
                {
                    int tmppos = l_index;
                    int nextpos = tmppos + 1;
                    Lvalue = (value - energy[tmppos]) * (nextpos - tmppos) / (energy[nextpos] - energy[tmppos]) + tmppos;
                    LValueF = true;
                    break;
                }
            }
            if (LValueF == false)
                return -1;
            //右边界
            double Rvalue = 0;
            bool RValueF = false;
            for (int r_index = nPeakPos; r_index < l; r_index++)
            {
                if (energy[r_index] == value)
                {
                    Rvalue = r_index;
                    RValueF = true;
                    break;
                }
                if ((energy[r_index] < value) && r_index > 0)
                {
                    int tmpLpos = r_index;
                    int lastpos = tmpLpos - 1;
                    Rvalue = tmpLpos - (value - energy[tmpLpos]) * (tmpLpos - lastpos) / (energy[lastpos] - energy[tmpLpos]);
                    RValueF = true;
                    break;
                }
            }

            if (RValueF == false)
                return -1;

            dPeak = 0.5 * (Rvalue + Lvalue);
            return (Rvalue - Lvalue);
        }


        // 计算固有能量分辨率
        /// <param name="dEnergy1">同位素1的能量值</param>
        /// <param name="dEnergy2">同位素2的能量值</param>
        /// <param name="nPeak1">同位素1的位于的位置</param>
        /// <param name="nPeak2">同位素2的位于的位置</param>
        /// <param name="nFWHM">同位素1的半高宽</param>
        public double Calc_IER(double dEnergy1, double dEnergy2, int nPeak1, int nPeak2, int nFWHM)
        {
                double ERi = 0;
                // This is energy per channel. For example, energies 140 and 122 at channels 700
                // and 610 give 0.2 per channel, and an FWHM of 20 then gives 20 × 0.2 / 140 ≈
                // 0.0286, a fraction rather than a percentage.
                double tmpValue = (dEnergy1 - dEnergy2) / (nPeak1 - nPeak2);
                ERi = (nFWHM * tmpValue) / (dEnergy1);
                return ERi;
        }
    }
}
