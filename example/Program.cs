// Does the workstation's part and no more: creates the activity through the plug-in's factory,
// shows its panel in a window, hands it four NM acquisitions and runs its steps from step 0.
// Usage: NovelQCIERExample DET1_A DET1_B DET2_A DET2_B, each an acquisition's text file (see
// README.md), or "-" for a B acquisition that is missing.
using System;
using System.IO;
using System.Linq;
using System.Windows;
using NovelGeneralFactoryNS;
using NovelImageObjectNS;
using NovelProtocolInterface;

namespace NovelQCIERExample
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            NovelInstance[] instances = Enumerable.Range(0, 4)
                .Select(i => i < args.Length && args[i] != "-" ? new NovelInstance(args[i]) : null).ToArray();

            // The workstation works in its Bin folder, beside Config.
            string strWorkFolder = Path.Combine(AppContext.BaseDirectory, "Bin");
            Directory.CreateDirectory(strWorkFolder);
            Directory.SetCurrentDirectory(strWorkFolder);

            Application app = new Application();
            INovelActivity activity = (INovelActivity)new DllMain().CreateGFCreator().CreateObject("NovelQCDetIntrinsicEnergyResolutionActivity");
            if (activity.Init() != 0)
                return 1;

            Window window = new Window { Title = activity.ActivityName, Content = activity.ActivityDisplayWidget, Width = 1400, Height = 800 };
            activity.ActivityDisplayWidget.Show(true);
            // Detector 1 isotope A, detector 1 isotope B, detector 2 isotope A, detector 2 isotope B.
            foreach (NovelInstance inst in instances)
                activity.Inputers.Add(new ActivityInputer { DataSource = inst == null ? null : new ActivityDataSource { DataBody = inst } });
            window.Loaded += (sender, e) => activity.RestartStep(0, null);
            window.Closed += (sender, e) => activity.Uninit();
            return app.Run(window);
        }
    }
}
