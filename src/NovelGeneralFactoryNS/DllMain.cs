/*
 * Entry point that returns the creator which builds this module's activity objects by class name.
 */
using NovelGeneralCreatorNS;
using NovelQCDetIntrinsicEnergyResolutionActivityNS;

namespace NovelGeneralFactoryNS
{
    public class DllMain
    {
        public INovelGeneralCreator CreateGFCreator()
        {
            return new NovelGFCreator();
        }
    }
}
