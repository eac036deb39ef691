// Stand-in for the workstation's plug-in protocol: the creator that a plug-in's DllMain hands
// out, the activity and its display widget, and the inputs that the workstation hands over.
using System.Collections.Generic;

namespace NovelGeneralCreatorNS
{
    /// <summary>
    /// Builds the classes named in GFClassList by name.
    /// </summary>
    public interface INovelGeneralCreator
    {
        string[] GFClassList { get; set; }
        object CreateObject(string strClassName);
    }
}

namespace NovelProtocolInterface
{
    /// <summary>
    /// What the workstation calls on an activity: Init, show the widget, hand over the inputs,
    /// run the steps, Uninit.
    /// </summary>
    public interface INovelActivity
    {
        string ActivityName { get; }
        List<ActivityInputer> Inputers { get; }
        INovelActivityDisplayWidget ActivityDisplayWidget { get; }
        int Init();
        void Uninit();
        int RestartStep(int nStep, object param);
    }

    public interface INovelActivityDisplayWidget
    {
        INovelActivity Activity { get; set; }
        string Title { get; set; }
        void Show(bool bShow);
        void UpdatePanel(string updateContent = "");
    }

    /// <summary>
    /// One input of an activity; DataSource is null when nothing was handed over.
    /// </summary>
    public class ActivityInputer
    {
        public ActivityDataSource DataSource { get; set; }
    }

    public class ActivityDataSource
    {
        /// <summary>
        /// The input object, such as a NovelInstance.
        /// </summary>
        public object DataBody { get; set; }
    }
}
