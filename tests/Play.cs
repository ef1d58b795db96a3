using System;
using System.IO;
using Xunit;
using UnityEngine;
using Zensator.DreamRunning.Example;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zensator.DreamRunning.Tests
{
    /// <summary>
    /// Opens the example's scene through its host, with the console captured, as a pupil would meet it.
    /// </summary>
    public class Play : IDisposable
    {
        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _out = new();
        public readonly Host Host;

        public Play(string pageAddress = "")
        {
            Console.SetOut(_out);
            UnityEngine.Random.InitState(3);
            NetworkManager.isLogin = false;
            NetworkManager.Told.Clear();
            Host = new Host(pageAddress);
        }

        public DrWindow_Lobby Lobby => Host.Scene.LobbyWindow;
        public DrScene_MainGame Game => DrRoot.Instance.Scene_MainGame;

        /// <summary>What was printed since the last call.</summary>
        public string Output()
        {
            var text = _out.ToString();
            _out.GetStringBuilder().Clear();
            return text;
        }

        public void Do(string command) => Assert.True(Host.Execute(command), command);

        public bool Open(string name) => Host.Scene.Screens.Find(s => s.name == name).activeInHierarchy;

        /// <summary>As a guest (or signed in through Enter) of grade 3, goes to the main stage choice.</summary>
        public void ToStageChoice(bool signIn = false)
        {
            Do(signIn ? "click OnClickEnter" : "click OnClickGuestLogin");
            Do("click OnClickGuestLoginGradeSelect 3학년");
            Do("click OnClickGradeSelect");
            Do("click OnClickLobbyButton 1");
        }

        /// <summary>Picks the stage and waits until the ready sequence has ended.</summary>
        public void StartStage(int main, int sub, bool signIn = false)
        {
            ToStageChoice(signIn);
            Do($"click OnClickMainStageSelect {main}");
            Do($"click OnClickSubStageSelect {sub}");
            Do("wait 6");
            Assert.True(1f == DrScene_MainGame.TimeScale, Output());
        }

        public void Dispose()
        {
            foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
                Input.SetKey(key, false);
            Console.SetOut(_console);
        }
    }
}
