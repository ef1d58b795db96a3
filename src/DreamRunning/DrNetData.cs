/*
 * Holds network data records and static player state. GuestLogin fills the stage grid with
 * unlocked, zero-star entries. GetCurrentStageInfo reads the entry picked by the static Grade,
 * MainStage and SubStage.
 */
namespace Zensator.DreamRunning
{
    public class DrNetData : JNetData
    {
    }
    
    public class DrNetData_GameState : DrNetData
    {
        public int Stage;
    }

    public class DrNetData_User : DrNetData
    {
        public string UserID;
        public string Password;
        public string UserName;
        public string SchoolName;
        public int Grade;
        public int ClassNumber;
        public int StudentNumber;
    }
    
    public class DrNetData_StageInfo : DrNetData
    {   
        public int Grade;
        public int MainStage;
        public int SubStage;
        public bool IsLock;
        public int StarCount;
    }

    public static class DrNetDataCenter
    {
        public static DrNetData_GameState GameState = new();
        public static DrNetData_User User = new();
        /// <summary>
        /// The grid is indexed grade, main stage, sub stage, each 0 to 5.
        /// </summary>
        public static DrNetData_StageInfo[,,] StageInfos = new DrNetData_StageInfo[6, 6, 6];
        public static eGrade Grade;
        public static eMainStage MainStage;
        public static eSubStage SubStage;
        public static void InitVirtualDatas()
        {
            GuestLogin();
        }

        public static void GuestLogin()
        {
            // The loop starts at the int value of eGrade.Es3, so grade slots below it stay null.
            // The Grade field of each entry is not set and stays 0.
            for (var grade = eGrade.Es3; (int)grade < 6; grade++)
            {
                for (var main = eMainStage.One; (int)main < 6; main++)
                {
                    for (var sub = eSubStage.One; (int)sub < 6; sub++)
                    {
                        StageInfos[(int)grade, (int)main, (int)sub] = new DrNetData_StageInfo
                        {
                            IsLock = false,
                            MainStage = (int)main,
                            SubStage = (int)sub,
                            StarCount = 0
                        };
                    }
                }
            }
        }

        private static void InitLevelInfos()
        {
        }

        public static DrNetData_StageInfo GetCurrentStageInfo()
        {
            // An enum value whose int is 6 or more throws IndexOutOfRangeException. A slot
            // GuestLogin did not fill returns null.
            return StageInfos[(int)Grade, (int)MainStage, (int)SubStage];
        }
    }
}
