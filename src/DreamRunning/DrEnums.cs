/*
 * Enumerations for popups, stages, grades, trap kinds and quiz types; ePopupType values index
 * popup arrays, and ePrefabType values index the four trap prefabs.
 */
namespace Zensator.DreamRunning
{
    /// <summary>
    /// Indexes DrWindowBase.Setting.Popups; InactivePopup steps back through these numbers.
    /// </summary>
    public enum ePopupType
    {
        /// <summary>
        /// None is 0, so Result is 10 and a popup array needs 11 slots.
        /// </summary>
        None,
        SignUp,
        GradeSelect,
        Lobby,
        StageSelect,
        SubStageSelect,
        MyInfo,
        RankInfo,
        Help,
        Pause,
        Result
    }

    public enum eMainStage
    {
        /// <summary>
        /// None is -1, so One is 0 and Max equals the six real stages.
        /// </summary>
        None = -1,
        One,
        Two,
        Three,
        Four,
        Five,
        Six,
        Max
    }

    public enum eSubStage
    {
        One,
        Two,
        Three,
        Four,
        Five,
        Six
    }

    public enum eGrade
    {
        Es1,
        Es2,
        Es3,
        Es4,
        Es5,
        Es6
    }

    public enum ePrefabType
    {
        Trap01,
        Trap02,
        Trap03,
        Trap04
    }

    public enum eQuizType
    {
        K_To_K,
        K_To_E,
        Max
    }
}
