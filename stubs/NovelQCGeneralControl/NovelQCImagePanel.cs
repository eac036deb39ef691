// Stand-in for the workstation's QC image panel: a plain view that lists the acquisitions it is
// given, one line each. The workstation's image renderer is not rebuilt.
using System.Windows.Controls;
using DicomFileAPI.NM;
using NovelImageInterface;
using NovelImageObjectNS;

namespace NovelQCGeneralControl
{
    public class NovelQCImagePanel : ListBox, INovelGeneralImageViewController
    {
        public INovelGeneralImageViewController ImageViewController
        {
            get { return this; }
        }

        public void ClearImageContainers()
        {
            Items.Clear();
        }

        public void AddImageContainer(NovelInstance inst)
        {
            IDicomFileNMBase nmFile = inst?.DcmFileObj as IDicomFileNMBase;
            if (nmFile != null)
                Items.Add(nmFile.fodicomNMNovelAcqModel.RadionuclideName + "  " + nmFile.fodicomNMNovelAcqModel.AcquisitionDateTime);
        }
    }
}
