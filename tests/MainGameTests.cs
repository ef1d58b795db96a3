/*
 * Exercises the running game end to end through the Play base, which drives the example host with
 * text commands, seeds Unity's random state and captures console output. Most tests call
 * StartStage, act by waiting, steering, clicking or placing objects, then read StageInfo, window
 * widgets and the captured sound lines. The helpers move the runner sideways by setting its z,
 * poll a condition frame by frame, and find the current quiz by matching the shown answer texts
 * against the loaded quiz data. Output() is called just before an action so that the later
 * assertion sees only what that action printed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Zensator.DreamRunning.Tests
{
    /// <summary>
    /// Inherits Play, so each test gets a fresh host, random state 3, a logged-out network state
    /// with an empty Told log, and released keys on Dispose; xUnit builds a new instance for every
    /// test.
    /// </summary>
    public class MainGameTests : Play
    {
        /// <summary>
        /// Looked up on every access, so after Retry or a stage change it finds the live runner and
        /// not a destroyed one.
        /// </summary>
        private DrMainActor runner => Game.GetComponentInChildren<DrMainActor>();
        /// <summary>
        /// Only the last three answer components under AnswerRoot are taken and treated as the
        /// current question's blocks, because blocks of an earlier question can still sit before
        /// them until they are destroyed.
        /// </summary>
        private DrAnswer[] answers => Game.Quiz.AnswerRoot.GetComponentsInChildren<DrAnswer>().TakeLast(3).ToArray();

        /// <summary>
        /// Teleports the runner to a lateral z while keeping x and y, so a test can put it in the
        /// path of a block, coin or trap without steering input.
        /// </summary>
        private void lane(float z)
        {
            var p = runner.transform.position;
            runner.transform.position = new Vector3(p.x, p.y, z);
        }

        private void waitFor(System.Func<bool> condition, float seconds)
        {
            // Allows at most seconds * 30 waits of one host frame each and stops early once the
            // condition holds; for example 20 seconds allows 600 waits.
            for (var i = 0; i < seconds * 30 && !condition(); i++)
                Host.Wait(Example.Host.FrameTime);
            // The condition is checked once more, so running out of waits fails the test instead
            // of returning quietly.
            Assert.True(condition());
        }

        /// <summary>Waits for the next three answer blocks; the right one's lane and a wrong one's.</summary>
        private (float right, float wrong, DrDataInfo_Quiz quiz) nextQuestion()
        {
            // A question counts as shown once QuestionRoot is active, with up to 30 seconds
            // allowed for the next one to come up.
            waitFor(() => Game.Quiz.QuestionRoot.activeSelf, 30);
            // Answer texts are sorted so that the comparison below ignores the order of the lanes.
            var texts = answers.Select(a => a.TMPro.text).OrderBy(t => t).ToList();
            // The quiz is the first one, across all quiz lists, whose sorted answers equal the
            // shown texts; First throws if no quiz matches.
            var quiz = DrDataInfoManager.QuizDatas.Values.SelectMany(q => q).First(q => q.Answers.OrderBy(t => t).SequenceEqual(texts));
            // The right lane is the z of the block whose text equals the quiz answer, and the
            // wrong lane is the z of the first block that differs.
            return (answers.First(a => a.TMPro.text == quiz.Answer).transform.position.z,
                answers.First(a => a.TMPro.text != quiz.Answer).transform.position.z, quiz);
        }

        private void answer(float z)
        {
            // The count is read before moving, so the wait below sees the increase caused by this
            // block and not by an earlier one.
            var total = Game.StageInfo.TotalAnswerCount;
            lane(z);
            waitFor(() => Game.StageInfo.TotalAnswerCount > total, 20);
        }

        /// <summary>
        /// Returns the transform with the smallest world x among T components under root,
        /// restricted to one trap prefab type when a type is given; First throws if nothing
        /// matches.
        /// </summary>
        private Transform firstOf<T>(Transform root, ePrefabType? type = null) where T : Component =>
            root.GetComponentsInChildren<T>().Where(c => null == type || c.GetComponent<DrTrapObject>().PrefabType == type)
                .OrderBy(c => c.transform.position.x).First().transform;

        [Fact]
        public void Stage_starts_with_its_music_map_and_runner_frozen_until_the_start_banner()
        {
            // Stage 5-1 is expected to play BGM_Stage3.
            ToStageChoice();
            Do("click OnClickMainStageSelect 5");
            Do("click OnClickSubStageSelect 1");
            // After 1.2 seconds the stage is loaded but still frozen: time scale 0 and the
            // blocking UI up.
            Do("wait 1.2");
            Assert.Contains("[sound] BGM_Stage3 (loop)", Output());
            Assert.Equal(0f, DrScene_MainGame.TimeScale);
            Assert.True(Game.Window.GuiSetting.BlockUI.activeSelf);
            // The loaded layout is expected to hold 240 coins and 32 traps.
            Assert.Equal(240, Game.Background.GetComponentsInChildren<DrPickObject>().Length);
            Assert.Equal(32, Game.Background.GetComponentsInChildren<DrTrapObject>().Length);
            Assert.Equal(DrRoot.Instance.Setting.StartingPoint.transform.position, runner.transform.position);
            // The sequence runs roughly as follows: ready banner by 2.4 seconds, start banner by
            // 4.4 seconds with the clock still at 180, and play from about 6 seconds, which
            // matches the wait in StartStage.
            Do("wait 1.2");
            Assert.True(Game.Window.GuiSetting.ReadyAnimUI.activeSelf);
            Do("wait 2");
            Assert.True(Game.Window.GuiSetting.StartAnimUI.activeSelf);
            Assert.Equal(180f, Game.StageInfo.RemainTime);
            Do("wait 1.6");
            Assert.Equal(1f, DrScene_MainGame.TimeScale);
            Assert.False(Game.Window.GuiSetting.BlockUI.activeSelf);
        }

        [Fact]
        public void Running_counts_down_and_scores_the_distance_in_50_point_steps()
        {
            StartStage(1, 1);
            // Traps are removed so that nothing stops or pushes the runner back during the run.
            Game.DeleteAllTrapObjects();
            Do("wait 10");
            var info = Game.StageInfo;
            // Ten seconds off 180 gives 170, with half a second either way for frame timing; the
            // timer text can therefore show 2 : 49 or 2 : 50.
            Assert.InRange(info.RemainTime, 169.5f, 170.5f);
            Assert.Contains(Game.Window.TimerInfo.TimerText.text, new[] { "2 : 49", "2 : 50" });
            // At the base speed of 7 m/s, ten seconds cover about 70 m.
            Assert.InRange(info.CurrentMoveDistance, 70f, 72f);
            Assert.Equal(info.CurrentMoveDistance, info.MaxMoveDistance);
            // Score is one 50-point step for about 70 m plus BonusScore, where coin pickups land.
            Assert.Equal(50 + info.BonusScore, info.Score);
            Assert.Equal("7 m/s", Game.Window.CurrentMoveSpeed.text);
            // The distance label shows the distance truncated to a whole number.
            Assert.Equal((int)info.CurrentMoveDistance + " m", Game.Window.CurrentMoveDistanceText.text);
        }

        [Fact]
        public void Right_answer_scores_and_speeds_up_wrong_one_slows_and_goes_to_the_note()
        {
            StartStage(1, 1);
            Game.DeleteAllTrapObjects();
            var (right, _, _) = nextQuestion();
            Assert.False(string.IsNullOrEmpty(Game.Quiz.QuestionText.text));
            // Drops earlier console text so that the CorrectAnswer check below sees only this
            // answer's sound.
            Output();
            // The current blocks are kept so that the test can later check they were destroyed.
            var passed = answers;
            answer(right);
            Assert.Equal((1, 1), (Game.StageInfo.CorrectAnswerCount, Game.StageInfo.TotalAnswerCount));
            // Checked as at least 500 because coins picked up on the way also add to BonusScore.
            Assert.True(Game.StageInfo.BonusScore >= 500);
            // A right answer raises the background speed from 7 to 8.5.
            Assert.Equal(8.5f, Game.BGMoveSpeed);
            Assert.True(Game.Window.ScoreInfo.AnswerMark.transform.Find("Correct").gameObject.activeSelf);
            Assert.Contains("[sound] CorrectAnswer", Output());
            Do("wait 3");
            // Unity's overloaded == reports destroyed objects as null, so this passes once all
            // three answered blocks are gone.
            Assert.All(passed, a => Assert.True(a == null));

            var (_, wrong, quiz) = nextQuestion();
            answer(wrong);
            Assert.Equal((1, 2), (Game.StageInfo.CorrectAnswerCount, Game.StageInfo.TotalAnswerCount));
            // A wrong answer lowers the speed from 8.5 to 7.5, and its quiz becomes the only entry
            // in the review note.
            Assert.Equal(7.5f, Game.BGMoveSpeed);
            Assert.True(Game.Window.ScoreInfo.AnswerMark.transform.Find("Wrong").gameObject.activeSelf);
            Assert.Same(quiz, Game.Quiz.QuizNoteDatas.Single());
            Assert.Contains("[sound] WrongBlock", Output());
        }

        [Fact]
        public void A_right_answer_sometimes_sends_a_candy_to_the_counter()
        {
            StartStage(1, 1);
            Game.DeleteAllTrapObjects();
            // Answers up to 12 questions correctly and stops once a candy arrives; with the seeded
            // random state the outcome repeats from run to run.
            for (var i = 0; i < 12 && Game.StageInfo.CandyItemCount == 0; i++)
            {
                answer(nextQuestion().right);
                // The pause gives the answered blocks and any candy time to finish before the next
                // question.
                Do("wait 1.1");
            }
            Assert.Equal(1, Game.StageInfo.CandyItemCount);
            Assert.Equal("x 1", Game.Window.ItemInfo.CandyCountText.text);
        }

        [Fact]
        public void Steering_keeps_the_runner_within_the_lanes()
        {
            StartStage(1, 1);
            // One second of LeftArrow pushes z to the upper bound of 2.45, and one second of D
            // pushes it to the lower bound of -1.5, so both ends are clamped.
            Do("key LeftArrow 1");
            Assert.Equal(2.45f, runner.transform.position.z, 3);
            Do("key D 1");
            Assert.Equal(-1.5f, runner.transform.position.z, 3);
            // A for 0.2 seconds moves 7 * 0.2 = 1.4 units, from -1.5 to -0.1; the check uses one
            // decimal place because the exact time held depends on frames.
            Do("key A 0.2");
            Assert.Equal(-1.5f + 7 * 0.2f, runner.transform.position.z, 1);
            // A full stick for one second returns the runner to the lower bound, and a half stick
            // in the other direction for 0.2 seconds moves half as far: 0.7 units, to -0.8.
            Do("stick 1 1");
            Assert.Equal(-1.5f, runner.transform.position.z, 3);
            Do("stick -0.5 0.2");
            Assert.Equal(-1.5f + 0.5f * 7 * 0.2f, runner.transform.position.z, 1);
        }

        [Fact]
        public void Space_uses_a_candy_for_two_seconds_of_invincible_speed()
        {
            StartStage(1, 1);
            // A TrailRenderer is added to the speed effect prefab so that the last assertion can
            // find a trail on the camera.
            DrEffectManager.Instance.Prefabs.SpeedEffect.AddComponent<TrailRenderer>();
            // With no candy, Space must do nothing.
            Do("key Space");
            Assert.False(runner.IsInvincibility);
            Game.StageInfo.CandyItemCount = 1;
            Do("key Space");
            Assert.Equal(0, Game.StageInfo.CandyItemCount);
            Assert.Equal("x 0", Game.Window.ItemInfo.CandyCountText.text);
            Assert.True(runner.IsInvincibility);
            // A candy sets the speed to 15 for about two seconds; after 2.1 seconds the speed is
            // back to 7 and invincibility is off.
            Assert.Equal(15f, Game.BGMoveSpeed);
            Do("wait 2.1");
            Assert.False(runner.IsInvincibility);
            Assert.Equal(7f, Game.BGMoveSpeed);
            Game.StageInfo.CandyItemCount = 1;
            Do("key Space");
            // The speed effect spawned under the main camera is expected to emit its trail.
            Assert.True(Camera.main.GetComponentInChildren<TrailRenderer>().emitting);
        }

        [Fact]
        public void A_coin_gives_ten_points_and_comes_back_after_15_seconds()
        {
            StartStage(1, 1);
            Game.DeleteAllTrapObjects();
            var coin = firstOf<DrPickObject>(Game.Background.transform).GetComponent<DrPickObject>();
            // The runner is moved into the coin's lane; a disabled MeshRenderer marks the coin as
            // taken.
            lane(coin.transform.position.z);
            Output();
            waitFor(() => !coin.MeshRenderer.enabled, 10);
            Assert.Equal(10, Game.StageInfo.BonusScore);
            Assert.Contains("[sound] Coin", Output());
            // The coin is still hidden at 14.5 seconds and shown again at 15.5 seconds, which
            // brackets a 15-second respawn.
            Do("wait 14.5");
            Assert.False(coin.MeshRenderer.enabled);
            Do("wait 1");
            Assert.True(coin.MeshRenderer.enabled);
        }

        [Fact]
        public void A_trap_costs_ten_seconds_and_pushes_the_runner_back()
        {
            StartStage(1, 1);
            // Time is recorded right after the start, when RemainTime is about 180, so after the
            // ten-second penalty it should be 170 minus the elapsed time.
            var (time, info) = (Time.time, Game.StageInfo);
            var trap = firstOf<DrTrapObject>(Game.Background.transform);
            lane(trap.position.z);
            // A speed at or below zero marks the hit.
            waitFor(() => Game.BGMoveSpeed <= 0, 15);
            Assert.InRange(info.RemainTime, 170 - (Time.time - time) - 0.5f, 170 - (Time.time - time));
            Assert.Contains("Damage", runner.GetComponent<Animator>().Triggers);
            Do("wait 0.3");
            // The runner is pushed back at -7 during the first 0.3 seconds, losing distance below
            // the maximum, then runs forward at 7 again.
            Assert.Equal(-7f, Game.BGMoveSpeed);
            Assert.True(info.CurrentMoveDistance < info.MaxMoveDistance);
            Do("wait 0.3");
            Assert.Equal(7f, Game.BGMoveSpeed);
        }

        [Fact]
        public void Invincible_runner_knocks_a_trap_away_and_it_comes_back()
        {
            StartStage(1, 1);
            var trap = firstOf<DrTrapObject>(Game.Background.transform).GetComponent<DrTrapObject>();
            // The trap is placed at a known local spot, and OriginPostion is set to the same value
            // so that the return position can be compared exactly.
            trap.transform.localPosition = trap.OriginPostion = new Vector3(-2, 0, 0.41f);
            var remain = Game.StageInfo.RemainTime;
            Game.StageInfo.CandyItemCount = 1;
            Do("key Space");
            // A disabled collider together with gravity on means the trap was knocked away instead
            // of hitting the runner.
            waitFor(() => !trap.GetComponent<BoxCollider>().enabled, 3);
            Assert.True(trap.GetComponent<Rigidbody>().useGravity);
            // RemainTime must not have lost the ten-second trap penalty.
            Assert.True(Game.StageInfo.RemainTime > remain - 10);
            Do("wait 1");
            // One second later the trap is expected to be back with its collider on and at its
            // origin.
            Assert.True(trap.GetComponent<BoxCollider>().enabled);
            Assert.Equal(trap.OriginPostion, trap.transform.localPosition);
        }

        [Fact]
        public void Slowing_trap_and_jump_trigger()
        {
            StartStage(1, 1);
            // The first Trap04 is moved into the runner's path; the speed is raised to 10 so that
            // its effect shows as a drop to 9.
            var slow = firstOf<DrTrapObject>(Game.Background.transform, ePrefabType.Trap04);
            slow.localPosition = new Vector3(-1, 0, 0.41f);
            Game.BGMoveSpeed = 10;
            waitFor(() => Game.BGMoveSpeed == 9, 2);
            // The speed must still be 9 a second later, so the slowdown is applied once and not
            // again every frame.
            Do("wait 1");
            Assert.Equal(9f, Game.BGMoveSpeed);

            var jump = Game.Background.transform.Find("JumpTrigger");
            // The JumpTrigger is placed at the runner's x, 15 units up, and the runner's velocity
            // is zeroed, so an upward velocity above 5 can be credited to the trigger.
            jump.position = new Vector3(runner.transform.position.x, 15, 0);
            runner.GetComponent<Rigidbody>().velocity = Vector3.zero;
            Output();
            waitFor(() => runner.GetComponent<Rigidbody>().velocity.y > 5, 2);
            Assert.Contains("Player Jump!!!!!!", Output());
        }

        [Fact]
        public void The_world_bend_changes_after_35_seconds()
        {
            StartStage(1, 1);
            var world = AmazingAssets.CurvedWorld.CurvedWorldController.Instance;
            // The bend starts at 0 horizontally and -4 vertically.
            Assert.Equal((0f, -4f), (world.bendHorizontalSize, world.bendVerticalSize));
            // Setting RemainTime to 144.5 marks 35.5 seconds as already played without waiting for
            // them.
            Game.StageInfo.RemainTime = 180 - 35.5f;
            Do("wait 20");
            Assert.NotEqual(0f, world.bendHorizontalSize);
            Assert.InRange(world.bendVerticalSize, -4f, -2f);
        }

        [Fact]
        public void Time_up_shows_the_result_reports_the_clear_and_pages_the_review_note()
        {
            // Signed in, one right answer between two wrong ones leaves 1 correct, 2 wrong and two
            // note entries.
            StartStage(1, 1, signIn: true);
            Game.DeleteAllTrapObjects();
            answer(nextQuestion().wrong);
            answer(nextQuestion().right);
            answer(nextQuestion().wrong);
            // Waiting 180 seconds runs the clock out, which opens the result popup and freezes the
            // game.
            Do("wait 180");
            Assert.True(Open("Popup_Result"));
            var info = Game.StageInfo;
            var result = Game.Window.ResultInfo;
            Assert.Equal(info.Score.ToString(), result.ScoreText.text);
            Assert.Equal(info.CorrectAnswerCount.ToString(), result.AnswerText.text);
            Assert.Equal((info.TotalAnswerCount - info.CorrectAnswerCount).ToString(), result.WrongAnswerText.text);
            var stars = StarDataManager.CheckStarCount(info.CorrectAnswerCount, info.TotalAnswerCount - info.CorrectAnswerCount);
            Assert.Equal(stars, result.Stars.Count(s => s.activeSelf));
            // The star count is also stored in the stage record read at [2, 0, 0], and a clear
            // report for grade 3 stage 1-1 is logged.
            Assert.Equal(stars, DrNetDataCenter.StageInfos[2, 0, 0].StarCount);
            Assert.Contains("StageClear grade 3 stage 1-1", NetworkManager.Told);
            Assert.Equal(0f, DrScene_MainGame.TimeScale);

            var notes = Game.Quiz.QuizNoteDatas;
            // The review pager starts at page 1, so Next shows page 2 of 2.
            Do("click OnClick_NextQuestion");
            Assert.Equal("2 / " + notes.Count, result.ListCountText.text);
            Assert.Equal(notes[1].Question, result.QuestionText.text);
            // Two Prev clicks from page 2 stop at page 1, so paging never goes below the first
            // note; AnswerText now shows that note's answer.
            Do("click OnClick_PrevQuestion");
            Do("click OnClick_PrevQuestion");
            Assert.Equal("1 / " + notes.Count, result.ListCountText.text);
            Assert.Equal(notes[0].Answer, result.AnswerText.text);
        }

        [Fact]
        public void A_guest_round_reports_nothing_and_a_retry_asks_anew_and_pages_its_own_note_from_the_first()
        {
            StartStage(1, 1);
            Game.DeleteAllTrapObjects();
            // One right answer and three wrong ones leave three notes; nextQuestion waits for one
            // more question before the clock is cut to half a second.
            answer(nextQuestion().right);
            for (var i = 0; i < 3; i++)
                answer(nextQuestion().wrong);
            nextQuestion();
            Game.StageInfo.RemainTime = 0.5f;
            Do("wait 1");
            Assert.True(Open("Popup_Result"));
            // A guest round sends no report and stores no stars.
            Assert.Empty(NetworkManager.Told);
            Assert.Equal(0, DrNetDataCenter.StageInfos[2, 0, 0].StarCount);
            Do("click OnClick_NextQuestion");
            // These clicks leave the pager on the third note, so the retry must reset both the
            // list and the page.
            Do("click OnClick_NextQuestion");

            Do("click Retry");
            // Six seconds cover the restarted ready sequence.
            Do("wait 6");
            Game.DeleteAllTrapObjects();
            answer(nextQuestion().wrong);
            Game.StageInfo.RemainTime = 0.5f;
            Do("wait 1");
            Output();
            // After the retry the note holds only its own single mistake and paging starts at 1 /
            // 1; no exception may be printed.
            Do("click OnClick_PrevQuestion");
            Assert.Equal("1 / 1", Game.Window.ResultInfo.ListCountText.text);
            Assert.DoesNotContain("Exception", Output());
        }

        [Fact]
        public void With_no_wrong_answer_the_note_buttons_leave_the_page()
        {
            StartStage(1, 1);
            // Ending at once with no answers gives zero mistakes; Prev and Next must then leave
            // the page label unchanged and print no exception.
            Game.StageInfo.RemainTime = 0.5f;
            Do("wait 1");
            Assert.Equal("0", Game.Window.ResultInfo.WrongAnswerText.text);
            var page = Game.Window.ResultInfo.ListCountText.text;
            Output();
            Do("click OnClick_PrevQuestion");
            Do("click OnClick_NextQuestion");
            Assert.DoesNotContain("Exception", Output());
            Assert.Equal(page, Game.Window.ResultInfo.ListCountText.text);
        }

        [Fact]
        public void Pause_and_help_freeze_the_game_and_continue_resumes_it()
        {
            StartStage(1, 1);
            Do("click OnClick_Pause");
            Assert.True(Open("Popup_Pause"));
            var remain = Game.StageInfo.RemainTime;
            // While paused the clock must not move.
            Do("wait 2");
            Assert.Equal(remain, Game.StageInfo.RemainTime);
            Do("click OnClick_Help");
            Assert.True(Open("Window_Help"));
            var help = Host.Scene.HelpWindow;
            Assert.Equal(help.Explanations[0], help.Tx_Explanation.text);
            // OnClickNextImage with true moves to the second image; two clicks with false are
            // expected to end on the fifth explanation.
            Do("click OnClickNextImage true");
            Assert.Equal(help.Sprites[1], help.CurrentImage.sprite);
            Do("click OnClickNextImage false");
            Do("click OnClickNextImage false");
            Assert.Equal(help.Explanations[4], help.Tx_Explanation.text);
            // Help is opened from the pause popup, and its back button returns to that popup.
            Do("click OnClick_Help");
            Do("click OnClick_PrevPopUp");
            Assert.False(Open("Window_Help"));
            Assert.True(Open("Popup_Pause"));
            Do("click OnClick_Continue");
            Assert.False(Open("Popup_Pause"));
            Assert.Equal(1f, DrScene_MainGame.TimeScale);

            // Help opened during play closes with its exit button and returns to the game window.
            Do("click OnClick_Help");
            Do("click OnClickExit");
            Assert.False(Open("Window_Help"));
            Assert.True(Open("Window_MainGame"));
        }

        [Fact]
        public void Home_retry_and_exit_leave_the_stage()
        {
            StartStage(2, 1);
            Do("click OnClickRankInfo Popup_GameRankInfo");
            Assert.True(Open("Popup_GameRankInfo"));
            Do("click OnClickCloseRankInfo");
            Assert.False(Open("Popup_GameRankInfo"));

            Do("wait 3");
            // Retry from the result popup restarts the stage with a full 180 seconds.
            Do("click OnClickRetry Popup_Result");
            Do("wait 1.1");
            Assert.True(Open("Window_MainGame"));
            Assert.Equal(180f, Game.StageInfo.RemainTime);

            Do("wait 5");
            // Home deactivates the game, destroys the background (Unity's == then reports null)
            // and plays the lobby music.
            Do("click OnClick_Home");
            Do("wait 1.1");
            Assert.True(Open("Window_Lobby"));
            Assert.False(Game.gameObject.activeSelf);
            Assert.True(Game.Background == null);
            Assert.Contains("[sound] BGM_Lobby (loop)", Output());

            ToStageChoice();
            Do("click OnClickMainStageSelect 2");
            Do("click OnClickSubStageSelect 1");
            Do("wait 6");
            // Exit returns to the lobby with the sub stage popup open.
            Do("click OnClickExit");
            Do("wait 1.1");
            Assert.True(Open("Window_Lobby"));
            Assert.True(Open("Popup_SubStageSelect"));
        }

        [Fact]
        public void Start_animation_and_retry_run_their_sequences()
        {
            StartStage(1, 1);
            var gui = Game.Window.GuiSetting;
            // The start animation is called directly to replay it: the ready banner shows for 2.25
            // seconds, then the start banner enters at local x 1500, reaches scale 1 by 0.2
            // seconds and is hidden by 0.4 seconds.
            Game.Window.GameStartUIAnimation();
            Assert.True(gui.ReadyAnimUI.activeSelf);
            Do("wait 2.25");
            Assert.False(gui.ReadyAnimUI.activeSelf);
            Assert.True(gui.StartAnimUI.activeSelf);
            Assert.Equal(new Vector3(1500, 0, 0), gui.StartAnimUI.transform.localPosition);
            Do("wait 0.2");
            Assert.Equal(1f, gui.StartAnimUI.transform.localScale.x, 3);
            Do("wait 0.2");
            Assert.False(gui.StartAnimUI.activeSelf);

            var oldRunner = runner;
            Do("wait 3");
            // Retry destroys the runner, freezes time and resets the distance; the new run resumes
            // within six seconds.
            Game.Retry();
            Assert.True(oldRunner == null);
            Assert.Equal(0f, DrScene_MainGame.TimeScale);
            Assert.Equal(0f, Game.StageInfo.CurrentMoveDistance);
            Do("wait 6");
            Assert.Equal(1f, DrScene_MainGame.TimeScale);
        }

        [Fact]
        public void Effects_are_pooled_and_end_after_their_duration()
        {
            var effects = DrEffectManager.Instance;
            var prefab = effects.Prefabs.StarGoal;
            // A StarGoal effect is active when added and deactivated after about a second.
            var first = effects.Add<DrEffectBase>(prefab, Vector3.one);
            Assert.True(first.gameObject.activeSelf);
            Do("wait 1.1");
            Assert.False(first.gameObject.activeSelf);
            // The manager's private _activeEffects map, keyed by prefab name, is read by
            // reflection to show that the finished effect has left the active list.
            var active = (System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<DrEffectBase>>)typeof(DrEffectManager)
                .GetField("_activeEffects", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(effects);
            Assert.DoesNotContain(first, active[prefab.name]);
            // The next Add for the same prefab reuses the pooled instance; a further Add while
            // that one is active creates a new one.
            Assert.Same(first, effects.Add<DrEffectBase>(prefab, Vector3.zero));
            var second = effects.Add<DrEffectBase>(prefab, effects.transform);
            Assert.NotSame(first, second);
            // DestroyAll(true) deactivates both instances.
            effects.DestroyAll(true);
            Assert.False(first.gameObject.activeSelf || second.gameObject.activeSelf);
        }

        [Fact]
        public void A_second_stage_asks_only_its_own_quizzes_and_notes_only_its_own_mistakes()
        {
            StartStage(1, 1);
            Game.DeleteAllTrapObjects();
            // A mistake in stage 1-1 must not carry into stage 2-1's note.
            answer(nextQuestion().wrong);
            Do("click OnClick_Home");
            Do("wait 1.1");
            StartStage(2, 1);
            Assert.Empty(Game.Quiz.QuizNoteDatas);
            // Stage 2-1 is expected to draw only from list 4, level 1; the quiz is rebuilt eight
            // times and all three answer texts, inactive ones included, must come from that pool.
            var own = DrDataInfoManager.QuizDatas[4].Where(q => q.Level == 1).SelectMany(q => q.Answers).ToList();
            for (var i = 0; i < 8; i++)
            {
                Game.Quiz.OnQuizDestroy();
                Game.Quiz.Make();
                Assert.All(Game.Quiz.AnswerRoot.GetComponentsInChildren<TMPro.TextMeshPro>(true).TakeLast(3), t => Assert.Contains(t.text, own));
            }
        }
    }
}
