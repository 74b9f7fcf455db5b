/*
 * Mirrors the main window's dependency and contrast file names and sentences into this window's
 * statistic controls and evaluation grid: once at construction, again on each UpdateView call, and
 * closes on Escape.
 */
namespace DependencyViewer.Statistic {
    public partial class StatisticWindow {
        private readonly MainWindow _mainWindow;

        public StatisticWindow(MainWindow mainWindow) {
            InitializeComponent();

            KeyUp += StatisticWindowKeyUp;

            SizeToContent = System.Windows.SizeToContent.WidthAndHeight;

            // Must be assigned before UpdateView, which reads every value from it.
            _mainWindow = mainWindow;
            UpdateView();
        }

        private void StatisticWindowKeyUp(object sender, System.Windows.Input.KeyEventArgs e) {
            if (e.Key == System.Windows.Input.Key.Escape)
                Close();
        }

        public void UpdateView() {
            _dependencyStatistic.FileName = _mainWindow.DependencyFileName;
            _dependencyStatistic.Sentences = _mainWindow.Sentences;

            _contrastStatistic.FileName = _mainWindow.ContrastDependencyFileName;
            _contrastStatistic.Sentences = _mainWindow.ContrastSentences;

            _evaluationGrid.MainWindow = _mainWindow;
        }
    }
}
