/*
 * Lobby window that drives the login, sign-up, grade, main-stage and sub-stage pop-ups on top of
 * the one-step pop-up history in DrWindowBase. Button handlers raise an "OnClickButton" event,
 * check their input, write the user, grade and stages into DrNetDataCenter, and open the next
 * pop-up. The usual path goes from Enter or guest login to grade select. From there it goes to
 * sub-stage select when a main stage is already set, and to the lobby otherwise. Choosing a
 * sub-stage fades out and loads DrScene_MainGame. Start publishes the instance and reads the stage
 * from the URL, and Update adds Tab navigation between input fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

namespace Zensator.DreamRunning
{
    /// <summary>
    /// 로비 및 Login, SignUp popup의 control을 담당한다.
    /// </summary>
    public class DrWindow_Lobby : DrWindowBase
    {
        #region private variables
        /// <summary>
        /// Assigned in Start, not Awake, so Instance stays null until this window's first Start has
        /// run.
        /// </summary>
        private static DrWindow_Lobby instance;

        public static DrWindow_Lobby Instance => instance;
        #endregion

        #region public variables
        /// <summary>
        /// Public for the inspector, but Start replaces it with EventSystem.current. Update depends
        /// on it being set.
        /// </summary>
        public EventSystem eventSystem;
        [Serializable]
        /// <summary>
        /// 로그인시 사용하는 데이터.
        /// </summary>
        public class NLoginInfo
        {
            public bool IsGuest = false;

            public InputField Id;
            public InputField Password;
            public InputField.ContentType PasswordContentType;

            /// <summary>
            /// id오류 팝업
            /// </summary>
            public GameObject PopupIdError;
            /// <summary>
            /// 비밀번호 오류 팝업.
            /// </summary>
            public GameObject PopupPasswordError;

            /// <summary>
            /// 데이터 초기화.
            /// </summary>
            public void Reset()
            {
                // Clears both fields and the guest flag, and switches the password field back to
                // masked entry. PasswordContentType is kept matching the field.
                IsGuest = false;
                Id.text = "";
                Password.text = "";
                PasswordContentType = InputField.ContentType.Password;
                Password.contentType = PasswordContentType;
            }
        }
        public NLoginInfo LoginInfo = new NLoginInfo();

        [Serializable]
        /// <summary>
        /// 가입시 사용하는 데이터.
        /// </summary>
        public class NSignUpInfo
        {
            public GameObject PopupSignUpConfirm;
            /// <summary>
            /// Keyed by field name. The handlers below read "Password", "PasswordCheck", "Id",
            /// "Name", "School", "Grade", "Class" and "Number". Every entry needs a "PlaceHolder"
            /// child with a Text component, and the two password entries also need an "ErrorText"
            /// child.
            /// </summary>
            public StringInputFieldDictionary SignUpInputs;

            public void Init()
            {
                // Runs on every enable of the lobby, so both password fields always start masked.
                SignUpInputs["Password"].contentType = InputField.ContentType.Password;
                SignUpInputs["PasswordCheck"].contentType = InputField.ContentType.Password;
            }
        }
        public NSignUpInfo SignUpInfo = new NSignUpInfo();

        [Serializable]
        public class NGuestLoginPopup
        {
            public Text GradeText;
            public GameObject TabRoot;
        }
        public NGuestLoginPopup GuestLoginPopup = new NGuestLoginPopup();
        #endregion

        public GameObject Popup_ServiceLaterNotice;

        #region event
        public void OnClickGuestLoginGradeSelect(string grade)
        {
            // OnClickGradeSelect later parses the label written here, so it must match one of the
            // labels in gradeStringToInt.
            GuestLoginPopup.GradeText.text = grade;
            GuestLoginPopup.TabRoot.SetActive(false);
        }
        public void OnClickGuestLoginTab(bool isExpand)
        {
            GuestLoginPopup.TabRoot.SetActive(isExpand);
        }
        #endregion

        public void Start()
        {
            instance = this;

            eventSystem = EventSystem.current;
            // If the stage read from the URL lies between None and Max, OnClickGradeSelect skips
            // straight to sub-stage selection.
            DrNetDataCenter.MainStage = (eMainStage)JUtil.GetStageInUrl();
        }

        public void Update()
        {
            // Tab moves focus from the selected control to the InputField below it in UI
            // navigation. If there is none, focus wraps to the first InputField found among all
            // selectables.
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                if (null == eventSystem.currentSelectedGameObject) return;
                Selectable current = eventSystem.currentSelectedGameObject
                    .GetComponent<Selectable>();
                if (null == current) return;
                Selectable next = current.FindSelectableOnDown();
                InputField inputField = null;
                if (null != next)
                    inputField = next.gameObject.GetComponent<InputField>();

                if (null == inputField) // 다음 Selectable객체가 없을 경우 맨 처음 object를 가데옴.
                {
                    foreach (Selectable sel in Selectable.allSelectablesArray)
                    {
                        if (null != sel.gameObject.GetComponent<InputField>())
                        {
                            inputField = sel.gameObject.GetComponent<InputField>();
                            if (null != inputField)
                                break;
                        }
                    }
                }

                if (null == inputField) return;
                // The simulated click makes the field ready for typing. Setting the selection
                // makes the EventSystem treat it as focused, so the next Tab continues from this
                // field.
                inputField.OnPointerClick(new PointerEventData(eventSystem));
                eventSystem.SetSelectedGameObject(inputField.gameObject, new BaseEventData(eventSystem));
            }
        }

        public override void OnEnable()
        {
            base.OnEnable();

            // Handles a lobby enabled before DrRoot exists. The fade-in is given no callback.
            if (null != DrRoot.Instance)
                DrRoot.Instance.FadeIn(null);

            SignUpInfo.Init();
        }

        public override void OnDisable()
        {
            base.OnDisable();
        }
        /// <summary>
        /// 시작 버튼을 눌렀을 시 실행될 행위.
        /// </summary>
        public void OnClickEnter()
        {
            // Logs in only when no login is active, then always moves on to grade selection.
            if (NetworkManager.isLogin == false)
                NetworkManager.Login();
            JEventHandler.ExecuteEvent<string, eButtonType>("OnClickButton", "Enter", eButtonType.Normal);
            ActivePopup(ePopupType.GradeSelect);
        }

        /// <summary>
        /// 게임 종료.
        /// </summary>
        public void OnClickExit()
        {
            JEventHandler.ExecuteEvent<string, eButtonType>("OnClickButton", "Exit", eButtonType.Normal);
            NetworkManager.QuitGame(true);
            Application.Quit();
        }

        /// <summary>
        /// 팝업을 닫는다. 추가로 페이지 하나를 더 넘길 수 있음.
        /// </summary>
        public void OnClickClose()
        {
            string message = "Close" + _currentPopupType.ToString();
            JEventHandler.ExecuteEvent<string, eButtonType>("OnClickButton", message, eButtonType.Normal);
            int step = 1;

            // IsGuest is set to true just before the test, so the guest rules below decide every
            // close.
            LoginInfo.IsGuest = true;
            if (LoginInfo.IsGuest == true)
            {
                // Closing grade select clears the history and uses step 100. InactivePopup
                // therefore reopens nothing, turns the blur off, and floors the derived previous
                // type at -1.
                if (ePopupType.GradeSelect == _currentPopupType)
                {
                    _prevPopupType = ePopupType.None;
                    step = 100;
                }
                else if (ePopupType.SubStageSelect == _currentPopupType)
                {
                    // Closing sub-stage select clears the main stage and forces the previous type
                    // to StageSelect. InactivePopup then reopens the stage picker, even when
                    // sub-stage select was reached from grade select.
                    DrNetDataCenter.MainStage = eMainStage.None;
                    _prevPopupType = ePopupType.StageSelect;
                }
            }
            else
            {
                if (ePopupType.SubStageSelect == _currentPopupType)
                {
                    step = 2;
                }
            }
            // OnClickLobbyButton opens RankInfo without ActivePopup, so RankInfo is not in the
            // history. Closing it only hides it and marks Lobby as current, leaving the previous
            // type and the blur unchanged.
            if (_currentPopupType == ePopupType.RankInfo)
            {
                Setting.Popups[(int)_currentPopupType].SetActive(false);
                _currentPopupType = ePopupType.Lobby;
            }
            else
            {
                InactivePopup(true, step);
            }

        }

        /// <summary>
        /// 팝업을 닫는다. single step.
        /// </summary>
        /// <param name="step">몇 팝업을 뒤로 돌아갈 지 결정.</param>
        public void OnClickClose(int step)
        {
            // Overload for buttons that go back by a given step. The step only shapes the previous
            // type derived after the close, as in InactivePopup.
            string message = "Close" + _currentPopupType.ToString();
            JEventHandler.ExecuteEvent<string, eButtonType>("OnClickButton", message, eButtonType.Normal);
            InactivePopup(true, step);
        }
        /// <summary>
        /// 로그인시 실행될 행위
        /// </summary>
        public async void OnClickLogin()
        {
            JEventHandler.ExecuteEvent<string, eButtonType>("OnClickButton", "Login", eButtonType.Normal);
            // The password is checked before the Id, so when both are empty only the password
            // error pop-up shows.
            if (string.IsNullOrEmpty(LoginInfo.Password.text))
            {
                LoginInfo.PopupPasswordError.SetActive(true);
                return;
            }
            if (string.IsNullOrEmpty(LoginInfo.Id.text))
            {
                LoginInfo.PopupIdError.SetActive(true);
                return;
            }

            LoginInfo.IsGuest = false;

            // The user is built from the typed values and stored only after a half-second wait.
            // Because the method is async void, callers cannot await it or catch its exceptions.
            DrNetData_User user = new DrNetData_User();
            user.UserID = LoginInfo.Id.text;
            user.Password = LoginInfo.Password.text;

            await new WaitForSeconds(0.5f);

            DrNetDataCenter.User = user;
            ActivePopup(ePopupType.Lobby);
        }

        /// <summary>
        /// id 오류 팝업 닫음.
        /// </summary>
        public void OnClickConfirmIDPasswordError()
        {
            JEventHandler.ExecuteEvent<string, eButtonType>("OnClickButton", "ConfirmIDPasswordError", eButtonType.Normal);
            // Closes both error pop-ups, whichever one was opened.
            LoginInfo.PopupIdError.SetActive(false);
            LoginInfo.PopupPasswordError.SetActive(false);
        }

        /// <summary>
        /// 회원가입 버튼시 팝업을 닫는 행위.
        /// </summary>
        public void OnClickCloseSignUp()
        {
            JEventHandler.ExecuteEvent<string, eButtonType>("OnClickButton", "OnClickConfirmSignUp", eButtonType.Normal);
            SignUpInfo.PopupSignUpConfirm.SetActive(false);
        }

        /// <summary>
        /// 게스트 로그인 버튼시 실행될 행위.
        /// </summary>
        public void OnClickGuestLogin()
        {
            JEventHandler.ExecuteEvent<string, eButtonType>("OnClickButton", "GuestLogin", eButtonType.Normal);
            LoginInfo.IsGuest = true;
            LoginInfo.Id.text = "";
            LoginInfo.Password.text = "";
            ActivePopup(ePopupType.GradeSelect);
        }

        /// <summary>
        /// 회원가입 버튼시 실행될 행위.
        /// </summary>
        public void OnClickSignUp()
        {
            JEventHandler.ExecuteEvent<string, eButtonType>("OnClickButton", "SignUp", eButtonType.Normal);
            ActivePopup(ePopupType.SignUp);
        }

        /// <summary>
        /// 회원가입 confirm확인 버튼시 실행될 행위.
        /// 회원가입 데이터를 확인해서 실행된다.
        /// 필수 항목(빨간색 필드)값이 전부 적혀있는지,
        /// 비밀번호와 비밀번호 체크가 같은지 확인 후
        /// 이상 없을 시 성공 팝업을 띄운다.
        /// </summary>
        public void OnClickSignUpConfirm()
        {
            // No check returns early, so every problem is marked in one pass.
            bool error = false;

            //Check password
            if (string.Compare(SignUpInfo.SignUpInputs["Password"].text,
                SignUpInfo.SignUpInputs["PasswordCheck"].text) != 0)
            {
                error = true;
                // A mismatch shows the ErrorText child under both password fields, and a match
                // hides it again.
                SignUpInfo.SignUpInputs["Password"].transform.Find("ErrorText").gameObject.SetActive(true);
                SignUpInfo.SignUpInputs["PasswordCheck"].transform.Find("ErrorText").gameObject.SetActive(true);
            }
            else
            {
                SignUpInfo.SignUpInputs["Password"].transform.Find("ErrorText").gameObject.SetActive(false);
                SignUpInfo.SignUpInputs["PasswordCheck"].transform.Find("ErrorText").gameObject.SetActive(false);
            }

            //Check Input Field
            foreach (KeyValuePair<string, InputField> item in SignUpInfo.SignUpInputs)
            {
                if (string.IsNullOrEmpty(item.Value.text))
                {
                    error = true;
                    // An empty field gets a red placeholder. A filled field gets half-transparent
                    // white back, so corrected fields lose the mark on the next attempt.
                    item.Value.transform.Find("PlaceHolder").GetComponent<Text>().color = Color.red;
                }
                else
                {
                    item.Value.transform.Find("PlaceHolder").GetComponent<Text>().color = new Color(1f, 1f, 1f, 0.5f);
                }
            }

            if (error == false)
            {
                // On success the form is copied into a new user, with Grade, Class and Number
                // converted by ToInt, and the confirm pop-up is shown.
                DrNetData_User user = new DrNetData_User();
                user.UserID = SignUpInfo.SignUpInputs["Id"].text;
                user.Password = SignUpInfo.SignUpInputs["Password"].text;
                user.UserName = SignUpInfo.SignUpInputs["Name"].text;
                user.SchoolName = SignUpInfo.SignUpInputs["School"].text;
                user.Grade = SignUpInfo.SignUpInputs["Grade"].text.ToInt();
                user.ClassNumber = SignUpInfo.SignUpInputs["Class"].text.ToInt();
                user.StudentNumber = SignUpInfo.SignUpInputs["Number"].text.ToInt();

                SignUpInfo.PopupSignUpConfirm.SetActive(true);
            }

            // Fires whether or not the checks passed.
            JEventHandler.ExecuteEvent<string, eButtonType>("OnClickButton", "SignUpConfirm", eButtonType.Normal);
        }

        /// <summary>
        /// ID/PW 찾기 버튼시 실행될 행위.
        /// </summary>
        public void OnClickFindIdAndPassword()
        {
            JEventHandler.ExecuteEvent<string, eButtonType>("OnClickButton", "FindIdAndPassword", eButtonType.Normal);
        }

        /// <summary>
        /// Maps the six grade labels to 1 through 6. Any other text, including a label that was
        /// never chosen, gives 0.
        /// </summary>
        private int gradeStringToInt(string grade)
        {
            switch(grade)
            {
                case "1학년": return 1;
                case "2학년": return 2;
                case "3학년": return 3;
                case "4학년": return 4;
                case "5학년": return 5;
                case "6학년": return 6;
            }
            return 0;
        }
        /// <summary>
        /// 학년 선택시 데이터 저장 및 팝업 전환.
        /// </summary>
        public void OnClickGradeSelect()
        {
            int grade = gradeStringToInt(GuestLoginPopup.GradeText.text);
            // Invalid text returns before the event is raised. A label giving 3 stores grade value
            // 2, because the code stores grade - 1.
            if (grade <= 0 || grade > 6)
                return;
            JEventHandler.ExecuteEvent<string, eButtonType>("OnClickButton", "GradeSelect", eButtonType.Normal);
            DrNetDataCenter.Grade = (eGrade)(grade - 1);
            // A main stage that is already chosen, for example from the URL, skips the lobby and
            // opens sub-stage selection directly.
            if (DrNetDataCenter.MainStage > eMainStage.None && DrNetDataCenter.MainStage < eMainStage.Max)
            {
                ActivePopup(ePopupType.SubStageSelect);
            }
            else
            {
                ActivePopup(ePopupType.Lobby);
            }
        }

        /// <summary>
        /// 대주제 선택시 데이터 저장 및 팝업 전환.
        /// </summary>
        /// <param name="mainStage">Main stage.</param>
        public void OnClickMainStageSelect(int mainStage)
        {
            // Accepts 1 to 6 and stores the value minus one, so button 1 sets stage 0.
            if (mainStage <= 0 || mainStage > 6)
                return;
            JEventHandler.ExecuteEvent<string, eButtonType>("OnClickButton", "MainStageSelect", eButtonType.Normal);
            DrNetDataCenter.MainStage = (eMainStage)(mainStage - 1);
            ActivePopup(ePopupType.SubStageSelect);
        }

        /// <summary>
        /// 소주제 선택시 데이터 저장 및 main 게임씬으로 이동.
        /// </summary>
        /// <param name="subStage">Sub stage.</param>
        public void OnClickSubStageSelect(int subStage)
        {
            // Unlike the other handlers, this one raises the event before the range check, so
            // rejected values are still reported.
            JEventHandler.ExecuteEvent<string, eButtonType>("OnClickButton", "SubStageSelect", eButtonType.Normal);
            if (subStage <= 0 || subStage > 6)
                return;
            DrNetDataCenter.SubStage = (eSubStage)(subStage - 1);

            // Inside the fade-out callback, the pop-ups are closed without reopening the previous
            // one, and then the scene change starts.
            DrRoot.Instance.FadeOut(
                () =>
                {
                    InactivePopup(false);
                    JSceneManager.Instance.ChangeScene<DrScene_MainGame>(null, null, false).WrapErrors();
                }
            );
        }

        /// <summary>
        /// 서비스 준비중 안내 팝업 열기.
        /// </summary>
        public void OnClickMyInfo()
        {
            // The my-info and rank-info buttons here only show the service notice, and
            // OnClick_CloseNotice hides it.
            Popup_ServiceLaterNotice.SetActive(true);
        }
        /// <summary>
        /// 서비스 준비중 안내 팝업 열기.
        /// </summary>
        public void OnClickRankInfo()
        {
            Popup_ServiceLaterNotice.SetActive(true);
        }

        /// <summary>
        /// 로비 버튼 오브젝트 처리.
        /// index 0 : 시작 버튼.
        /// index 1 : 스테이지 선택 버튼.
        /// index 2 : 내 정보 버튼.
        /// index 3 : 랭킹 버튼.
        /// </summary>
        /// <param name="index">Index.</param>
        public void OnClickLobbyButton(int index)
        {
            string message = "LobbyButton" + index.ToString();
            JEventHandler.ExecuteEvent<string, eButtonType>("OnClickButton", message, eButtonType.Normal);
            // Index 0 only raises the event. Indexes 1 and 2 go through ActivePopup. Index 3 opens
            // RankInfo directly, without history or blur, which OnClickClose handles. Any other
            // index maps to None, which closes the current pop-up and removes the blur.
            switch (index)
            {
                case 0:
                    {
                        return;
                    }
                default:
                    {
                        ePopupType type = ePopupType.None;
                        switch (index)
                        {
                            case 1: type = ePopupType.StageSelect; break;
                            case 2: type = ePopupType.MyInfo; break;
                            case 3:
                                type = ePopupType.RankInfo;
                                _currentPopupType = type;
                                this.Setting.Popups[(int)type].SetActive(true);
                                return;
                        }
                        ActivePopup(type);
                        break;
                    }
            }
        }

        /// <summary>
        /// ServiceLaterNoticeの閉じるボタン
        /// </summary>
        public void OnClick_CloseNotice()
        {
        Popup_ServiceLaterNotice.SetActive(false);
        }


    }
}
