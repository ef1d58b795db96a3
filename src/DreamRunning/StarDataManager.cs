namespace Zensator.DreamRunning
{
    /// <summary>
    /// Stars of a stage: one for each star goal (the same fractions as NScoreInfo's goals) that the share of
    /// right answers reaches, and the best count kept per stage.
    /// </summary>
    public class StarDataManager
    {
        public static StarDataManager Instance { get; } = new StarDataManager();

        private static readonly float[] s_starGoals = { 0.2f, 0.4f, 0.7f };

        public static int CheckStarCount(int correct, int wrong)
        {
            var total = correct + wrong;
            if (total <= 0)
                return 0;
            var rate = (float)correct / total;
            var count = 0;
            foreach (var goal in s_starGoals)
            {
                if (rate >= goal)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Keeps the higher star count in the stage's info; true when it is a new record.
        /// </summary>
        public bool CheckNewRecord(int grade, int mainStage, int subStage, int starCount)
        {
            var info = DrNetDataCenter.StageInfos[grade, mainStage, subStage];
            if (null == info || starCount <= info.StarCount)
                return false;
            info.StarCount = starCount;
            return true;
        }
    }
}
