/*
 * Xunit checks of the game's data layer: the quiz table loaded into DrDataInfoManager from the
 * shipped JSON text or from an Excel workbook, the answer-length validation of DrDataInfo_Quiz,
 * the guest stage table of DrNetDataCenter and the star rules of StarDataManager. These stores are
 * read through static members. So each test first rebuilds what it reads with LoadAll or
 * InitVirtualDatas and does not rely on another test. Quizzes are given Init before DataValidation
 * is read.
 */
using System.IO;
using System.Linq;
using FlexFramework.Excel;
using UnityEngine;
using Xunit;

namespace Zensator.DreamRunning.Tests
{
    public class DataTests
    {
        /// <summary>
        /// Application.dataPath is a settable property that defaults to the test's base directory,
        /// so the shipped table has to sit below whatever folder it holds when the test runs.
        /// </summary>
        private static TextAsset shippedTable() =>
            new TextAsset(File.ReadAllText(Path.Combine(Application.dataPath, "Resources/00. DataInfo/QuizTable.txt")));

        [Fact]
        public void LoadAll_fills_every_stage_and_level_from_the_shipped_table()
        {
            DrDataInfoManager.LoadAll(shippedTable());

            // Stages are the dictionary keys, and they are sorted before the comparison because
            // dictionary order is not guaranteed.
            Assert.Equal(new[] { 3, 4, 5, 6 }, DrDataInfoManager.QuizDatas.Keys.OrderBy(k => k));
            foreach (var quizzes in DrDataInfoManager.QuizDatas.Values)
            {
                quizzes.ForEach(q => q.Init());
                // Each stage must offer, for every level from 1 to 6, at least one quiz that
                // passes validation and has exactly three choices, one of them the correct answer.
                for (var level = 1; level <= 6; level++)
                    Assert.Contains(quizzes, q => q.Level == level && q.DataValidation && q.Answers.Length == 3 && q.Answers.Contains(q.Answer));
            }
            // Both quiz types must appear somewhere across all stages, though not necessarily in
            // each one.
            var all = DrDataInfoManager.QuizDatas.Values.SelectMany(q => q).ToList();
            Assert.Contains(all, q => q.QuizType == eQuizType.K_To_K);
            Assert.Contains(all, q => q.QuizType == eQuizType.K_To_E);
        }

        [Fact]
        public void LoadAll_keeps_the_initial_value_of_a_field_left_out()
        {
            // A minimal JSON document: stage keys are strings under _quizDatas, QuizType is read
            // by its enum name, and FontSize is left out, so the quiz keeps its initial 2 and does
            // not fall to 0.
            DrDataInfoManager.LoadAll(new TextAsset("{\"_quizDatas\":{\"3\":[{\"Stage\":3,\"Level\":1,\"Answers\":[\"abcdefgh\"],\"QuizType\":\"K_To_E\"}]}}"));

            var quiz = DrDataInfoManager.QuizDatas[3].Single();
            Assert.Equal(2, quiz.FontSize);
            quiz.Init();
            // The single answer has 8 letters, which is the English limit, so the quiz still
            // validates.
            Assert.True(quiz.DataValidation);
        }

        [Fact]
        public void Validation_limits_answers_to_6_letters_for_Korean_and_8_for_English()
        {
            bool valid(eQuizType type, string answer)
            {
                // The first answer "a" is always short enough, so the result depends only on the
                // second answer passed in.
                var quiz = new DrDataInfo_Quiz { QuizType = type, Answers = new[] { "a", answer } };
                quiz.Init();
                return quiz.DataValidation;
            }

            // Six Korean syllables pass and seven fail. Eight English letters pass and nine fail.
            // The Max type fails even with a one-letter answer.
            Assert.True(valid(eQuizType.K_To_K, "가나다라마바"));
            Assert.False(valid(eQuizType.K_To_K, "가나다라마바사"));
            Assert.True(valid(eQuizType.K_To_E, "abcdefgh"));
            Assert.False(valid(eQuizType.K_To_E, "abcdefghi"));
            Assert.False(valid(eQuizType.Max, "a"));
        }

        [Fact]
        public void ImportExcelDatas_reads_the_grade_sheets_by_their_columns()
        {
            DrDataInfoManager.LoadAll(shippedTable());
            // Clear empties the store after LoadAll, so every quiz checked below comes from the
            // workbook, and the stage-5 check shows that nothing from the shipped table is left
            // behind.
            DrDataInfoManager.Instance.Clear();
            DrDataInfoManager.Instance.ImportExcelDatas(new WorkBook(File.ReadAllBytes(Path.Combine(System.AppContext.BaseDirectory, "Data/QuizSheets.xlsx"))));

            var stage3 = DrDataInfoManager.QuizDatas[3];
            Assert.Equal(new[] { "'개'를 영어로?", "가을 다음 계절은?", "'새'를 영어로?" }, stage3.Select(q => q.Question));
            var dog = stage3[0];
            // The first stage-3 row is the dog question: English answer type, level 2, answer dog
            // and font size 2.5, with cat and cow as the other choices in order.
            Assert.Equal((eQuizType.K_To_E, 2, "dog", 2.5f), (dog.QuizType, dog.Level, dog.Answer, dog.FontSize));
            Assert.Equal(new[] { "dog", "cat", "cow" }, dog.Answers);
            Assert.Equal((eQuizType.K_To_K, 2f), (stage3[1].QuizType, stage3[1].FontSize));
            Assert.Equal("서쪽", DrDataInfoManager.QuizDatas[4].Single().Answer);
            Assert.False(DrDataInfoManager.QuizDatas.ContainsKey(5));
        }

        [Fact]
        public void Guest_stage_table_is_open_from_grade_3_and_read_by_the_current_choice()
        {
            DrNetDataCenter.InitVirtualDatas();
            DrNetDataCenter.Grade = eGrade.Es4;
            DrNetDataCenter.MainStage = eMainStage.Three;
            DrNetDataCenter.SubStage = eSubStage.Six;

            var info = DrNetDataCenter.GetCurrentStageInfo();
            Assert.Equal((false, 2, 5, 0), (info.IsLock, info.MainStage, info.SubStage, info.StarCount));
            // Grade Es2 lies below the grade-3 opening, so no stage info is returned.
            DrNetDataCenter.Grade = eGrade.Es2;
            Assert.Null(DrNetDataCenter.GetCurrentStageInfo());
        }

        [Fact]
        public void Stars_count_the_goals_reached_and_the_best_count_is_kept()
        {
            Assert.Equal(0, StarDataManager.CheckStarCount(0, 0));
            Assert.Equal(0, StarDataManager.CheckStarCount(1, 9));
            Assert.Equal(1, StarDataManager.CheckStarCount(1, 4));
            Assert.Equal(2, StarDataManager.CheckStarCount(2, 3));
            Assert.Equal(2, StarDataManager.CheckStarCount(69, 31));
            Assert.Equal(3, StarDataManager.CheckStarCount(7, 3));

            DrNetDataCenter.InitVirtualDatas();
            // Against the fresh guest data, entry [2, 0, 0] is raised to 2 as a new record. A
            // later 1 is refused and leaves 2 stored, and then 3 replaces it.
            Assert.True(StarDataManager.Instance.CheckNewRecord(2, 0, 0, 2));
            Assert.False(StarDataManager.Instance.CheckNewRecord(2, 0, 0, 1));
            Assert.Equal(2, DrNetDataCenter.StageInfos[2, 0, 0].StarCount);
            Assert.True(StarDataManager.Instance.CheckNewRecord(2, 0, 0, 3));
            Assert.Equal(3, DrNetDataCenter.StageInfos[2, 0, 0].StarCount);
        }
    }
}
