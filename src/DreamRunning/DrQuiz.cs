/*
 * Runs the quiz loop. Init loads the quizzes for the current stage and sub-stage level, keeps the
 * valid ones, shuffles them into a queue and caches the candy icon position. Make shows the next
 * question and spawns three answer objects on the lanes. OnCollision receives the answer hit and
 * its world position, scores it, may fly a candy image to the icon, and collects wrong quizzes.
 * PrevQuizNote and NextQuizNote page through those wrong quizzes in the result window. Init must
 * run before Make, since Make dequeues from what Init fills.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Zensator.DreamRunning
{
    public class DrQuiz : DrBaseObject
    {
        public GameObject QuestionRoot;  //문제 Root
        public UnityEngine.UI.Text QuestionText;  //문제 Text
        public Transform AnswerRoot;
        public GameObject AnswerPrefab;
        private DrDataInfo_Quiz _currentQuizData;

        /// <summary>
        /// The pool of valid quizzes for this level. The queue is refilled from it whenever it runs
        /// dry, so quizzes repeat in a new shuffled order.
        /// </summary>
        private List<DrDataInfo_Quiz> _tempQuizDatas = new List<DrDataInfo_Quiz>();
        private Queue<DrDataInfo_Quiz> _quizDatas = new Queue<DrDataInfo_Quiz>();
        /// <summary>
        /// Wrongly answered quizzes in answer order, repeats included, used for review.
        /// </summary>
        private List<DrDataInfo_Quiz> _quizNoteDatas = new List<DrDataInfo_Quiz>();

        public List<DrDataInfo_Quiz> QuizNoteDatas
        {
            get { return _quizNoteDatas; }
        }

        /// <summary>
        /// The note page being shown. PrevQuizNote and NextQuizNote keep it within [0, count - 1].
        /// </summary>
        public int QuizNoteIndex = 0;
        public void SetActiveQuestion(bool active)
        {
            QuestionRoot.SetActive(active);
            QuestionText.gameObject.SetActive(active);
        }

        /// <summary>
        /// The chance of a candy reward for each correct answer.
        /// </summary>
        private float _itemProbability = 0.33f;

        public void Start()
        {
         
        }

        /// <summary>
        /// The candy icon position cached by Init, used as the tween target.
        /// </summary>
        Vector2 goalPositionToCandyUI;

        public void OnEnable()
        {
            // Each activation resets the note page and hides the question.
            QuizNoteIndex = 0;
            SetActiveQuestion(false);
            JEventHandler.RegisterEvent<string, Vector3>("OnCollision", OnCollision);
            JEventHandler.RegisterEvent("OnQuizDestroy", OnQuizDestroy);
        }

        public void OnDisable()
        {
            JEventHandler.UnregisterEvent<string, Vector3>("OnCollision", OnCollision);
            JEventHandler.UnregisterEvent("OnQuizDestroy", OnQuizDestroy);
        }

        public void Init()
        {
            _tempQuizDatas.Clear();
            _quizNoteDatas.Clear();
            QuizNoteIndex = 0;
            SetActiveQuestion(false);
            List<DrDataInfo_Quiz> quizzes = new List<DrDataInfo_Quiz>();
            var datas = DrDataInfoManager.QuizDatas;

            // The stage key is the main stage value plus 3. Keys up to 6 are read directly; for
            // example, main stage 2 gives key 5.
            var stageKey = (int)DrNetDataCenter.MainStage + 3;
            if (stageKey <= 6)
            {
                if (!datas.TryGetValue(stageKey, out quizzes))
                {
                    JLogger.WriteError(string.Format("{0} is not valid !", DrNetDataCenter.Grade));
                    return;
                }
            }
            else
            {
                // Beyond 6, quizzes from keys 6 and 5 are combined, and both keys must exist.
                var dataA = new List<DrDataInfo_Quiz>();
                var dataB = new List<DrDataInfo_Quiz>();
                if (!datas.TryGetValue(6, out dataA) || !datas.TryGetValue(5, out dataB))
                {
                    JLogger.WriteError(string.Format("{0} is not valid !", DrNetDataCenter.Grade));
                    return;
                }

                quizzes.Clear();
                foreach (var data in dataA)
                {
                    quizzes.Add(data);
                }
                foreach (var data in dataB)
                {
                    quizzes.Add(data);
                }
            }

            foreach(var data in quizzes)
            {
                // Only quizzes whose Level equals the sub-stage plus 1 are kept; for example,
                // sub-stage 0 uses level 1. Each quiz is initialized before its DataValidation is
                // checked.
                if(data.Level == (int)DrNetDataCenter.SubStage + 1)
                {
                    data.Init();

                    if (data.DataValidation)
                    {
                        _tempQuizDatas.Add(data);
                    }
                }
            }

            // Shuffled here and again at each refill in Make.
            JUtil.Shuffle(_tempQuizDatas);
            _quizDatas.Clear();

            for (int i = 0; i < _tempQuizDatas.Count; ++i)
            {
                _quizDatas.Enqueue(_tempQuizDatas[i]);
            }

            // Requires an ItemGroup/CandyIcon child under the post window.
            var candyIcon = Scene_MainGame.Window.PostWindow.transform.Find("ItemGroup/CandyIcon");
            goalPositionToCandyUI = candyIcon.position;
        }

        public void Make()
        {
            // A question is already on screen. No new one is made until an answer or OnQuizDestroy
            // hides it.
            if (QuestionRoot.activeSelf || QuestionText.gameObject.activeSelf)
                return;
            
            // When the queue is empty, the pool is reshuffled and its valid entries are enqueued
            // again.
            if(_quizDatas.Count <= 0)
            {
                _quizDatas.Clear();
                JUtil.Shuffle(_tempQuizDatas);
                for (int i = 0; i < _tempQuizDatas.Count; ++i)
                {
                    if (_tempQuizDatas[i].DataValidation)
                        _quizDatas.Enqueue(_tempQuizDatas[i]);
                }
            }

            SetActiveQuestion(true);
            // Each quiz is initialized again before it is shown.
            _currentQuizData = _quizDatas.Dequeue();
            _currentQuizData.Init();
            QuestionText.text = "";
            // The question is typed in over one second by a DOTween text tween.
            QuestionText.DOText(_currentQuizData.Question, 1);
            JLogger.ColorWrite(eLogColor.GREEN, "보기 생성");
            // One answer per lane, with answer i going to lane i. So Answers needs at least three
            // entries and LanePositions needs three positions.
            for (int i=0;i<3;++i)
            {
                GameObject answerObj = Instantiate(AnswerPrefab, AnswerRoot);
                answerObj.transform.position = DrBase.LanePositions[i];
                DrAnswer drAnswer = answerObj.GetComponent<DrAnswer>();

                // The middle-lane answer gets 1.5 as its third argument, and the two outer answers
                // get 0.
                if (i == 1)
                    drAnswer.Initialize(_currentQuizData.Answers[i], _currentQuizData.FontSize, 1.5f);
                else
                    drAnswer.Initialize(_currentQuizData.Answers[i], _currentQuizData.FontSize, 0);
            }
        }

        /// <summary>
        /// An empty note list leaves the page as it is.
        /// </summary>
        public void ResetQuizNote()
        {
            if(_quizNoteDatas.Count <= 0)
                return;

            DrWindow_MainGame mainGameWindow = Scene_MainGame.Window;
            mainGameWindow.ResultInfo.QuestionText.text = _quizNoteDatas[QuizNoteIndex].Question;
            mainGameWindow.ResultInfo.AnswerText.text = _quizNoteDatas[QuizNoteIndex].Answer;
            // The page counter is one-based; for example, index 0 of 4 notes shows 1 / 4.
            mainGameWindow.ResultInfo.ListCountText.text = (QuizNoteIndex + 1).ToString() + " / " + _quizNoteDatas.Count.ToString();
        }

        public void PrevQuizNote()
        {
            // Clamped at 0 so the first page stays in range.
            QuizNoteIndex = System.Math.Max(QuizNoteIndex - 1, 0);
            ResetQuizNote();
        }

        public void NextQuizNote()
        {
            // Clamped to the last note. With no notes this gives Min(-1, 1) = -1, which
            // ResetQuizNote never reads because it returns on an empty list.
            QuizNoteIndex = System.Math.Min(_quizNoteDatas.Count -1, QuizNoteIndex + 1);
            ResetQuizNote();
        }

        public void OnCollision(string answer, Vector3 worldPosition)
        {
            // The question is hidden whichever answer was hit.
            SetActiveQuestion(false);
            // string.Compare uses the current culture, and 0 means the hit answer matches the
            // quiz's Answer.
            if (string.Compare(answer, _currentQuizData.Answer) == 0)
            {
                // 확률 처리로 한다..
                if (_itemProbability >= UnityEngine.Random.Range(0.0f, 1.0f))
                {
                    // 이미지 이펙트
                    GameObject candyImage = Scene_MainGame.Window.ItemInfo.CandyImage;
                    // A copy of the candy image is flown, leaving the template in place.
                    GameObject candyObject = Object.Instantiate(candyImage, candyImage.transform.parent);
                    candyObject.SetActive(true);

                    RectTransform canvasRectTransform = Scene_MainGame.Window.PostWindow.GetComponent<RectTransform>();

                    // The parent's size is used when the post window has a parent.
                    if (null != canvasRectTransform.parent)
                    {
                        canvasRectTransform = canvasRectTransform.parent as RectTransform;
                    }

                    // Viewport coordinates from 0 to 1 become positions centred on the canvas. For
                    // example, viewport x 0.75 on a 1920-wide canvas gives 1440 - 960 = 480.
                    Vector2 screenPositionToCandyUI = Camera.main.WorldToViewportPoint(worldPosition);
                    var positionToCandyUI = new Vector2(screenPositionToCandyUI.x * canvasRectTransform.sizeDelta.x - canvasRectTransform.sizeDelta.x * 0.5f,
                        screenPositionToCandyUI.y * canvasRectTransform.sizeDelta.y - canvasRectTransform.sizeDelta.y * 0.5f);

                    RectTransform rectTransform = candyObject.GetComponent<RectTransform>();
                    rectTransform.localScale = new Vector2(1.4f, 1.4f);
                    rectTransform.anchoredPosition = positionToCandyUI;

                    // The image moves to the icon over one second, easing in. Meanwhile its scale
                    // goes from 1.4 to 2.2 over the first half and back to 1.4 over the second.
                    var seq = DOTween.Sequence().SetId("CandyUISequence");
                    seq.SetAutoKill(false);
                    {
                        seq.Append(rectTransform.DOMove(goalPositionToCandyUI, 1.0f).SetEase(Ease.InQuart));
                        seq.Insert(0.0f, rectTransform.DOScale(2.2f, 0.5f));
                        // When the shrink ends, the candy count rises by one, clamped to
                        // MaxItemCount. Listeners are then told and the copy is destroyed.
                        seq.Insert(0.5f, rectTransform.DOScale(1.4f, 0.5f)).onComplete = () =>
                        {
                            Scene_MainGame.StageInfo.CandyItemCount = Mathf.Clamp(Scene_MainGame.StageInfo.CandyItemCount + 1, 0, Scene_MainGame.StageInfo.MaxItemCount);
                            JEventHandler.ExecuteEvent("OnChangeItemCount");
                            GameObject.Destroy(candyObject);
                        };
                     }
                }
                JSoundManager.Instance.PlayEffectSync("CorrectAnswer");

                Scene_MainGame.CorrectQuiz();
            }
            else
            {
                // Wrong answers are added to the note list and passed to the scene's wrong-answer
                // handling.
                _quizNoteDatas.Add(_currentQuizData);
                JSoundManager.Instance.PlayEffectSync("WrongBlock");
                Scene_MainGame.WrongQuiz();
            }
        }

        /// <summary>
        /// Hiding the question here lets Make show the next one.
        /// </summary>
        public void OnQuizDestroy()
        {
            SetActiveQuestion(false);
        }
    }
}
