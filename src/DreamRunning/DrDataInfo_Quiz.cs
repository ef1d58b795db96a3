/*
 * Holds one quiz row; the Column attributes map table columns 0 to 7 onto its fields. Init checks
 * the answers once, resets the score to 100 and shuffles the answers on every call.
 */
using System;
using FlexFramework.Excel;

namespace Zensator.DreamRunning
{
    [Serializable]
    [Table(0)]
    public class DrDataInfo_Quiz : JDataInfo
    {
        [Column(0)]
        private int _quizIndex;
        
        [Column(1)]
        public int Stage;
        
        [Column(2)]
        public eQuizType QuizType;
        
        [Column(3)]
        public int Level;
        
        [Column(4)]
        public string Question;

        [Column(5)]
        public string Answer;
        
        [Column(6)]
        public string[] Answers;
        
        [Column(7)]
        public float FontSize = 2;

        private bool _dataValidation;
        private bool _checkInit;
        private int _score;
        
        private int _maxKoreanStringLength = 6;
        private int _maxEnglishStringLength = 8;

        public bool DataValidation => _dataValidation;

        public void Init()
        {
            // _checkInit is set inside dataValidation, so the check and its red log happen only on
            // the first Init.
            if (!_checkInit)
            {
                _dataValidation = dataValidation();
                if (!_dataValidation)
                {
                    JLogger.ColorWrite(eLogColor.RED, $"데이터 문제있음 - {Stage} stage - {_quizIndex}");
                }
            }
            _score = 100;
            Shuffle();
        }
        
        public void Shuffle()
        {
            JUtil.Shuffle(Answers);
        }

        /// <summary>
        /// For example, a K_To_E answer of 9 characters exceeds the limit of 8 and fails. The
        /// checks sit inside the loop, so an empty Answers array passes, even for eQuizType.Max.
        /// </summary>
        private bool dataValidation()
        {
            _checkInit = true;
            foreach (var answer in Answers)
            {
                if (QuizType == eQuizType.K_To_K && answer.Length > _maxKoreanStringLength)
                {
                    return false;
                }
                if (QuizType == eQuizType.K_To_E && answer.Length > _maxEnglishStringLength)
                {
                    return false;
                }
                if (QuizType == eQuizType.Max)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
