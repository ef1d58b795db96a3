/*
 * Holds shared names and lane positions for the game: sound clip names, event keys for
 * JEventHandler, and three spawn points.
 */
using UnityEngine;

namespace Zensator.DreamRunning
{
    public class DrBase
    {
        public const string LobbyBGMName = "BGM_Lobby";
        public const string InGameBGMName1 = "BGM_Stage1";
        public const string InGameBGMName2 = "BGM_Stage2";
        public const string InGameBGMName3 = "BGM_Stage3";
        public const string ButtonClickSound1 = "ButtonClick";
        public const string CoinSound1 = "Coin";
        public const string CorrectAnswerSound = "CorrectAnswer";
        public const string WrongAnswerSound = "WrongBlock";

        public const string OnClickButton = "OnClickButton";
        public const string OnChangeTimeScale = "OnChangeTimeScale";
        public const string OnChangeScoreInfo = "OnChangeScoreInfo";
        public const string OnChangeItemCount = "OnChangeItemCount";
        public const string OnCollision = "OnCollision";
        public const string OnChangeBackgroundSpeed = "OnChangeBackgroundSpeed";
        
        static DrBase()
        {
            // Index 0 to 2 is the lane. The lanes differ only in z; all three share x = 50, the x
            // that DrAnswer.Initialize also uses.
            LanePositions = new Vector3[3];
            LanePositions[0] = new Vector3(50, 15, 2.7f);
            LanePositions[1] = new Vector3(50, 15, 0.41f);
            LanePositions[2] = new Vector3(50, 15, -1.75f);
        }

        public static Vector3[] LanePositions;
    }
}
