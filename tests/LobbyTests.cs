/*
 * Xunit checks of the lobby flow, driven through the Play fixture's text commands. These are
 * click, which runs a named button handler with an optional argument, type, which fills a named
 * input field, key, which presses a key, and wait, which lets game time pass. The tests check
 * which windows and popups Open reports. They also check the guest and stage choices kept in
 * DrNetDataCenter, the messages NetworkManager was told, and output lines such as sound cues.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Zensator.DreamRunning.Tests
{
    public class LobbyTests : Play
    {
        /// <summary>
        /// Null slots in Popups are skipped, and each popup's name is the failure message, so a
        /// failing check shows which popup is open.
        /// </summary>
        private void noPopupOpen() => Assert.All(Lobby.Setting.Popups.Where(p => null != p), p => Assert.False(p.activeSelf, p.name));

        [Fact]
        public void Start_opens_the_lobby_with_its_music_and_the_tables_loaded()
        {
            // Start must play the looping lobby music, show only the lobby window, load four quiz
            // stages and fill the stage table at least up to [5, 5, 5].
            Assert.Contains("[sound] BGM_Lobby (loop)", Output());
            Assert.True(Open("Window_Lobby"));
            Assert.False(Open("Window_MainGame"));
            noPopupOpen();
            Assert.Equal(4, DrDataInfoManager.QuizDatas.Count);
            Assert.NotNull(DrNetDataCenter.StageInfos[5, 5, 5]);
        }

        [Fact]
        public void Guest_login_picks_a_grade_then_opens_the_lobby_popup()
        {
            Do("click OnClickGuestLogin");
            Assert.True(Open("Popup_GradeSelect"));
            Do("click OnClickGuestLoginTab true");
            Assert.True(Lobby.GuestLoginPopup.TabRoot.activeSelf);
            // A choice without a number, 학년, does not let the confirm button move on, so the grade
            // popup stays open.
            Do("click OnClickGuestLoginGradeSelect 학년");
            Do("click OnClickGradeSelect");
            Assert.True(Open("Popup_GradeSelect"));

            // Picking 5학년 shows it and closes the tab. On confirm it sets Es5 and opens the lobby
            // popup, and the click sound is written with its 0.9 factor.
            Do("click OnClickGuestLoginGradeSelect 5학년");
            Assert.Equal("5학년", Lobby.GuestLoginPopup.GradeText.text);
            Assert.False(Lobby.GuestLoginPopup.TabRoot.activeSelf);
            Do("click OnClickGradeSelect");
            Assert.True(Open("Popup_Lobby"));
            Assert.False(Open("Popup_GradeSelect"));
            Assert.Equal(eGrade.Es5, DrNetDataCenter.Grade);
            Assert.Contains("[sound] ButtonClick x0.9", Output());
        }

        [Fact]
        public void Stage_in_the_page_address_skips_to_the_sub_stage_choice()
        {
            // The fixture's own game is disposed first so that a second one can start from a page
            // address with stage=2, and using disposes that one at the end.
            Dispose();
            using var play = new Play("https://school.example/run?stage=2");
            play.Do("click OnClickGuestLogin");
            play.Do("click OnClickGuestLoginGradeSelect 3학년");
            play.Do("click OnClickGradeSelect");
            // With stage=2 in the address, grade 3 goes straight to the sub-stage choice with main
            // stage Two.
            Assert.True(play.Open("Popup_SubStageSelect"));
            Assert.Equal(eMainStage.Two, DrNetDataCenter.MainStage);

            // stage=6 among other parameters gives 5, one less than the number, while stage=7 and
            // an address without stage both give -1.
            Application.absoluteURL = "https://school.example/run?x=1&stage=6";
            Assert.Equal(5, JUtil.GetStageInUrl());
            Application.absoluteURL = "https://school.example/run?stage=7";
            Assert.Equal(-1, JUtil.GetStageInUrl());
            Application.absoluteURL = "https://school.example/run";
            Assert.Equal(-1, JUtil.GetStageInUrl());
        }

        [Fact]
        public void Enter_signs_in_to_the_platform_and_asks_for_the_grade()
        {
            // Enter logs in through NetworkManager, which records Login as its only message, and
            // then asks for the grade.
            Do("click OnClickEnter");
            Assert.True(NetworkManager.isLogin);
            Assert.Equal(new[] { "Login" }, NetworkManager.Told);
            Assert.True(Open("Popup_GradeSelect"));
        }

        [Fact]
        public void Lobby_buttons_open_popups_and_close_steps_back()
        {
            ToStageChoice();
            Assert.True(Open("Popup_StageSelect"));
            // Indices 0 and 7 leave the stage popup open, while 4 opens the sub-stage choice with
            // main stage Four.
            Do("click OnClickMainStageSelect 0");
            Do("click OnClickMainStageSelect 7");
            Assert.True(Open("Popup_StageSelect"));
            Do("click OnClickMainStageSelect 4");
            Assert.True(Open("Popup_SubStageSelect"));
            Assert.Equal(eMainStage.Four, DrNetDataCenter.MainStage);

            // Close steps back one popup at a time. From the sub-stage choice it goes to the stage
            // popup and resets the main stage to None, then on to the lobby popup.
            Do("click OnClickClose");
            Assert.True(Open("Popup_StageSelect"));
            Assert.Equal(eMainStage.None, DrNetDataCenter.MainStage);
            Do("click OnClickClose");
            Assert.True(Open("Popup_Lobby"));

            Do("click OnClickLobbyButton 3");
            Assert.True(Open("Popup_RankInfo"));
            Do("click OnClickClose");
            Assert.False(Open("Popup_RankInfo"));
            Assert.True(Open("Popup_Lobby"));

            Do("click OnClickLobbyButton 2");
            Assert.True(Open("Popup_MyInfo"));
            // Closing my info takes the argument 1, after which the lobby popup shows again.
            Do("click OnClickClose 1");
            Assert.True(Open("Popup_Lobby"));
            Assert.False(Open("Popup_MyInfo"));
        }

        [Fact]
        public void Sub_stage_choice_fades_out_into_the_main_game()
        {
            ToStageChoice();
            Do("click OnClickMainStageSelect 3");
            // Sub-stage 0 starts nothing, even after 1.2 s. Sub-stage 3 keeps the lobby window up
            // during the fade, then opens the main game with the stage music looping.
            Do("click OnClickSubStageSelect 0");
            Do("wait 1.2");
            Assert.True(Open("Popup_SubStageSelect"));

            Do("click OnClickSubStageSelect 3");
            Assert.True(Open("Window_Lobby"));
            Do("wait 1.2");
            Assert.False(Open("Window_Lobby"));
            Assert.True(Open("Window_MainGame"));
            Assert.Equal(eSubStage.Three, DrNetDataCenter.SubStage);
            Assert.Contains("[sound] BGM_Stage2 (loop)", Output());
        }

        [Fact]
        public void Login_needs_a_password_and_keeps_the_user()
        {
            // Logging in with empty fields opens the password error, and its confirm button closes
            // it.
            Do("click OnClickLogin");
            Assert.True(Open("Popup_PasswordError"));
            Do("click OnClickConfirmIDPasswordError");
            Assert.False(Open("Popup_PasswordError"));

            Do("type LoginId hong");
            Do("type LoginPassword secret");
            Do("click OnClickLogin");
            // Filled-in fields open the lobby popup only after a delay, and the user record keeps
            // both strings.
            Assert.False(Open("Popup_Lobby"));
            Do("wait 0.5");
            Assert.True(Open("Popup_Lobby"));
            Assert.Equal(("hong", "secret"), (DrNetDataCenter.User.UserID, DrNetDataCenter.User.Password));
        }

        [Fact]
        public void Sign_up_marks_wrong_fields_and_confirms_a_complete_form()
        {
            Do("click OnClickSignUp");
            Assert.True(Open("Popup_SignUp"));
            var inputs = Lobby.SignUpInfo.SignUpInputs;
            // A mismatched check shows ErrorText under the password field and turns the empty Name
            // field's placeholder red, and no confirmation opens.
            Do("type SignUp_Password 1234");
            Do("type SignUp_PasswordCheck 1235");
            Do("click OnClickSignUpConfirm");
            Assert.True(inputs["Password"].transform.Find("ErrorText").gameObject.activeSelf);
            Assert.Equal(Color.red, inputs["Name"].transform.Find("PlaceHolder").GetComponent<UnityEngine.UI.Text>().color);
            Assert.False(Open("Popup_SignUpConfirm"));

            // Once every field is filled and the check matches, the error text is gone and the
            // confirmation opens, and OnClickCloseSignUp closes it.
            foreach (var (key, value) in new[] { ("Id", "kim"), ("PasswordCheck", "1234"), ("Name", "김철수"), ("School", "한빛초"), ("Grade", "3"), ("Class", "2"), ("Number", "15") })
                Do($"type SignUp_{key} {value}");
            Do("click OnClickSignUpConfirm");
            Assert.False(inputs["Password"].transform.Find("ErrorText").gameObject.activeSelf);
            Assert.True(Open("Popup_SignUpConfirm"));
            Do("click OnClickCloseSignUp");
            Assert.False(Open("Popup_SignUpConfirm"));
        }

        [Fact]
        public void My_info_and_rank_show_the_service_later_notice()
        {
            // My info and rank both open the service-later notice, while find ID and password only
            // plays the click sound.
            Do("click OnClickMyInfo");
            Assert.True(Open("Popup_ServiceLaterNotice"));
            Do("click OnClick_CloseNotice");
            Assert.False(Open("Popup_ServiceLaterNotice"));
            Do("click OnClickRankInfo");
            Assert.True(Open("Popup_ServiceLaterNotice"));
            Output();
            Do("click OnClickFindIdAndPassword");
            Assert.Contains("ButtonClick", Output());
        }

        [Fact]
        public void Tab_moves_the_focus_to_the_next_field_and_wraps()
        {
            Do("click OnClickSignUp");
            Do("type SignUp_PasswordCheck x");
            // Tab is pressed right after typing in a field. From the password check it moves to
            // the name field, and from Number it wraps round to LoginId.
            Do("key Tab");
            Assert.Equal("SignUp_Name", EventSystem.current.currentSelectedGameObject.name);
            Do("type SignUp_Number 1");
            Do("key Tab");
            Assert.Equal("LoginId", EventSystem.current.currentSelectedGameObject.name);
        }

        [Fact]
        public void Exit_tells_the_platform_and_quits()
        {
            // Exit sends QuitGame True to the platform, and the host's quit request is set through
            // the application's quitting event.
            Do("click OnClickExit");
            Assert.Contains("QuitGame True", NetworkManager.Told);
            Assert.True(Host.QuitRequested);
        }
    }
}
