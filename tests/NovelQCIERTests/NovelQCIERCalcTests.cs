/*
 * Checks NovelQCIERCalc's peak search, half-maximum width and resolution against small hand-made
 * spectra whose answers are worked out by hand.
 */
using NovelQCDetIntrinsicEnergyResolutionActivityNS;
using Xunit;

namespace NovelQCIERTests
{
    public class NovelQCIERCalcTests
    {
        // Half of the peak (100) is 50: it is crossed between channels 9 and 10 and between 13 and 14.
        private double[] m_energy = { 0, 0, 0, 0, 0, 0, 0, 0, 0, 40, 80, 100, 90, 70, 30, 0 };
        private readonly NovelQCIERCalc m_calc = new NovelQCIERCalc();

        [Fact]
        public void Calc_Peak_IsTheLargestCountInTheRange()
        {
            // Channel 12 alone gives 90; 17 exceeds the 16 channels and 5 to 5 is empty, so both
            // give -1.
            Assert.Equal(100, m_calc.Calc_Peak(ref m_energy, 16, 0));
            Assert.Equal(90, m_calc.Calc_Peak(ref m_energy, 13, 12));
            Assert.Equal(-1, m_calc.Calc_Peak(ref m_energy, 17, 0));
            Assert.Equal(-1, m_calc.Calc_Peak(ref m_energy, 5, 5));
        }

        [Fact]
        public void Calc_FWHM_InterpolatesBothEdges()
        {
            double dPeak;
            // Left crossing 9 + (50-40)/(80-40) = 9.25, right crossing 13 + (70-50)/(70-30) =
            // 13.5, so width 4.25 and centre 11.375.
            Assert.Equal(4.25, m_calc.Calc_FWHM(ref m_energy, 11, out dPeak), 9);
            Assert.Equal(11.375, dPeak, 9);
        }

        [Fact]
        public void Calc_FWHM_IsMinusOneWhenASideNeverDropsToHalf()
        {
            double[] energy = { 100, 100, 20 };
            double dPeak;
            // Left of channel 1 the counts stay at 100, so the left side has no crossing and the
            // peak stays at the given channel.
            Assert.Equal(-1, m_calc.Calc_FWHM(ref energy, 1, out dPeak));
            Assert.Equal(1, dPeak);
        }

        [Fact]
        public void Calc_IER_IsTheWidthInKeVOverTheEnergy()
        {
            // K = (140-122)/(700-610) = 0.2 keV per channel; 70 channels make 14 keV, and 14/140 =
            // 0.1.
            Assert.Equal(0.1, m_calc.Calc_IER(140, 122, 700, 610, 70), 9);
        }
    }
}
