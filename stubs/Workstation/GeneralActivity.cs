// Stand-in for the workstation's activity base and step engine: it holds the steps, the inputs
// and the display widget, and runs the steps in their order.
using System.Collections.Generic;
using NovelProtocolInterface;

namespace NovelGeneralActivity
{
    public class ActivityProcessingStep
    {
        public ActivityProcessingStep(string strName)
        {
            Name = strName;
        }

        public string Name { get; }
    }

    public abstract class NovelGeneralActivity : INovelActivity
    {
        protected List<ActivityProcessingStep> _activityProcessingStep = new List<ActivityProcessingStep>();
        protected int _currentProcessingStepIndex = 0;
        protected INovelActivityDisplayWidget _ActivityDisplayWidget = null;

        public abstract string ActivityName { get; }

        public List<ActivityInputer> Inputers { get; } = new List<ActivityInputer>();

        public INovelActivityDisplayWidget ActivityDisplayWidget
        {
            get { return _ActivityDisplayWidget; }
        }

        /// <summary>
        /// 0 is success.
        /// </summary>
        public virtual int Init()
        {
            return 0;
        }

        public virtual void Uninit()
        {
        }

        /// <summary>
        /// Runs the steps from nStep to the last one; a step that returns non-zero ends the run.
        /// </summary>
        public int RestartStep(int nStep, object param)
        {
            int nRet = 0;
            _currentProcessingStepIndex = nStep;
            while (nRet == 0 && _currentProcessingStepIndex < _activityProcessingStep.Count)
            {
                nRet = DataProcessingStep();
            }
            return nRet;
        }

        /// <summary>
        /// The base moves on to the next step.
        /// </summary>
        protected virtual int DataProcessingStep()
        {
            _currentProcessingStepIndex++;
            return 0;
        }

        public virtual int OnCustomPanelCommand(string strCommandID, object value)
        {
            return 0;
        }
    }
}
