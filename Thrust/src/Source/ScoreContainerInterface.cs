using Ixrero.Threading;

namespace Thrust.Source
{
    /// <summary>
    /// Saves or loads the scores on GameWork's work thread, so that the menus don't wait
    /// </summary>
    public class ScoreContainerInterface : AsyncJob
    {
        private bool m_save;
        private ScoreManager m_scoreManager;

        public ScoreContainerInterface(bool save, ScoreManager scoreManager)
            : base(scoreManager)
        {
            m_save = save;
            m_scoreManager = scoreManager;
            // The job is queued from the constructor, so creating one starts the save or load with
            // no further call.
            GameWork.Instance.WorkThread.AddJob(this);
        }

        protected override void DoWork()
        {
            if (m_save)
                m_scoreManager.Save();
            else
                m_scoreManager.Load();
        }
    }
}
