/*
 * Help pop-up that pages through five captions and sprites in a loop. Awake fills in the captions,
 * and each enable returns to the first page through Init_HelpWindow. OnClickNextImage steps
 * forward or back with wrap-around and updates the image and text together. OnClickExit only
 * deactivates the object, so the next enable starts again on page 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DreamRunning
{
    /// <summary>
    /// Help popup.
    /// </summary>
    public class DrWindow_Help : DrWindowBase
    {
        /// <summary>
        /// Limits paging and must not exceed the lengths of Explanations and Sprites, which are
        /// created with 5 slots here.
        /// </summary>
        public int MaxIndex = 5;
        public string[] Explanations = new string[5];
        public Sprite[] Sprites = new Sprite[5];
        public int CurrentIndex = 0;
        public Image CurrentImage;
        public Text Tx_Explanation;

        /// <summary>
        /// Casts the base scene to DrScene_MainGame. A JScene of another type throws
        /// InvalidCastException, and a null scene gives null.
        /// </summary>
        public DrScene_MainGame MainGame => (DrScene_MainGame)_scene;

        /// <summary>
        /// Unity runs Awake before the first OnEnable, so the captions already exist when
        /// Init_HelpWindow reads page 0. They are rich text with bold numbering and red highlights.
        /// </summary>
        private void Awake()
        {
            Explanations[0] = "<b>1)</b> 남은 게임 플레이 <color=red>시간</color>입니다.\n" +
                              "<b>2)</b> 현재 게임에서 <color=red>획득한 점수</color>를 나타냅니다.\n" +
                              "<b>3)</b> <color=red>도움말</color>, <color=red>일시정지</color>, <color=red>뒤로가기</color> 버튼 입니다.";
            Explanations[1] = "<b>1)</b> 방향을 조작할 수 있는 <color=red>패드</color> 입니다.\n" +
                              "   PC의 경우 <color=red>방향키</color> 및 <color=red>WASD 키</color>로\n" +
                              "   조작 할 수 있습니다.\n" +
                              "<b>2)</b> 현재 <color=red>속도</color>와 현재까지 <color=red>이동한 거리</color>를\n   보여줍니다.";
            Explanations[2] = "<b>1)</b> <color=red>골드</color> 오브젝트 입니다.\n" +
                              "    <color=red>골드</color>를 획득 할 시 점수가 증가합니다."; 
            Explanations[3] = "<b>1)</b> 문제와 보기 입니다.\n" +
                              "   정답을 맞출 시 <color=red>점수</color>와 <color=red>속도</color>가 증가합니다.";
            Explanations[4] = "<b>1)</b> 장애물 입니다.\n" +
                              "    장애물에 캐릭터가 충돌 할 경우 <color=red>속도가 감소</color>\n" +
                              "    하며 뒤로 밀립니다.";
        }

        public override void OnEnable()
        {
            base.OnEnable();
            Init_HelpWindow();
        }

        public void Init_HelpWindow()
        {
            CurrentIndex = 0;
            Tx_Explanation.text = Explanations[CurrentIndex];
            CurrentImage.sprite = Sprites[CurrentIndex];
        }
        
        public void OnClickExit() {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Wraps in both directions. With MaxIndex 5, going right from 4 gives 0, and going left
        /// from 0 gives 4.
        /// </summary>
        public void OnClickNextImage(bool right) {
            if (right) {
                CurrentIndex++;
                if (CurrentIndex >= MaxIndex) {
                    CurrentIndex = 0;
                }
            } else {
                CurrentIndex--;
                if (CurrentIndex < 0) {
                    CurrentIndex = MaxIndex - 1;
                }
            }
            CurrentImage.sprite = Sprites[CurrentIndex];
            Tx_Explanation.text = Explanations[CurrentIndex];
        }

    }
}
