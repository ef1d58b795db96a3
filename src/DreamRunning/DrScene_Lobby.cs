/*
 * Lobby scene. On enable it starts lobby music, shows the lobby window, turns UI blur off and
 * fades in. On disable it hides the window if the window still exists.
 */
using UnityEngine;


namespace Zensator.DreamRunning
{
    public class DrScene_Lobby : JScene
    {
        public DrWindow_Lobby Window;

        public override void OnEnable()
        {
            JSoundManager.Instance.PlayBGM("BGM_Lobby", true, false);
            base.OnEnable();
            Window.gameObject.SetActive(true);

            DrRoot.Instance.SetUIBlur(false);
            DrRoot.Instance.FadeIn();
        }

        public override void OnDisable()
        {
            base.OnDisable();

            if (null != Window)
                Window.gameObject.SetActive(false);
        }
    }
}
