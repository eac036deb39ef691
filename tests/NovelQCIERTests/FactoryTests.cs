/*
 * Checks the plug-in's creator: the activity's class name builds a
 * NovelQCDetIntrinsicEnergyResolutionActivity, GFClassList holds one entry equal to that
 * activity's ActivityName, and any other name gives null.
 */
using NovelGeneralCreatorNS;
using NovelGeneralFactoryNS;
using NovelQCDetIntrinsicEnergyResolutionActivityNS;
using Xunit;

namespace NovelQCIERTests
{
    public class FactoryTests
    {
        [Fact]
        public void CreateObject_BuildsTheActivityByItsNameAndNothingElse()
        {
            INovelGeneralCreator creator = new DllMain().CreateGFCreator();

            NovelQCDetIntrinsicEnergyResolutionActivity activity = Assert.IsType<NovelQCDetIntrinsicEnergyResolutionActivity>(
                creator.CreateObject("NovelQCDetIntrinsicEnergyResolutionActivity"));
            Assert.Equal(new[] { activity.ActivityName }, creator.GFClassList);
            Assert.Null(creator.CreateObject("OtherActivity"));
        }
    }
}
