/*
 * Drives the built scene from text commands. The constructor sets the page address, builds and
 * activates the scene and runs one frame; each command then changes input state or calls a method
 * and advances frames of FrameTime through PlayerLoop. Click and Type find their targets among the
 * objects under PlayerLoop.RootObjects, by reflection and by name. Screen turns the scene's
 * Screens list, canvas texts and fields, DrRoot's fade image and, while the main game is active,
 * the runner, answers and nearby traps and coins into one text report.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using AmazingAssets.CurvedWorld;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Zensator.DreamRunning.Example
{
    /// <summary>
    /// The host's part: opens the scene, runs the player loop in frames of 1/30 s, and passes on typed commands
    /// (click, type, key, stick, wait). Screen tells what the screen shows.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// Seconds per simulated frame; Wait rounds a duration to a count of these.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        public readonly DreamRunningScene Scene;

        public bool QuitRequested { get; private set; }

        public Host(string pageAddress = "")
        {
            // A null address becomes an empty one.
            Application.absoluteURL = pageAddress ?? "";
            // Hooked before the scene is built, so a quit during the first frame is still noticed.
            Application.quitting += () => QuitRequested = true;
            Scene = DreamRunningScene.Build();
            Scene.Activate();
            // One frame right after activation, so Start has run before the first command.
            PlayerLoop.RunFrame(FrameTime);
        }

        public void Wait(float seconds)
        {
            // Always at least one frame: 0.5 s gives 15 frames, while 0.01 s rounds to 0 and is
            // raised to 1.
            var frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            // Stops early once the application has asked to quit.
            for (var i = 0; i < frames && !QuitRequested; i++)
                PlayerLoop.RunFrame(FrameTime);
        }

        /// <summary>Runs one command line; false when it is not understood.</summary>
        public bool Execute(string line)
        {
            // Splits only once: the first word is the command, and the rest keeps its spaces for
            // the command to parse.
            var words = line.Trim().Split(' ', 2);
            var rest = words.Length > 1 ? words[1].Trim() : "";
            // Command words match case-insensitively; an unknown one returns false.
            switch (words[0].ToLowerInvariant())
            {
                case "click":
                    // Arguments are space-separated, so no argument can contain a space.
                    var parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    Click(parts.FirstOrDefault() ?? "", parts.Skip(1).ToArray());
                    // Each click and each type runs one frame afterwards.
                    Wait(FrameTime);
                    return true;
                case "type":
                    // Everything after the field name, spaces included, becomes the text; with no
                    // text given, the field is emptied.
                    var field = rest.Split(' ', 2);
                    Type(field[0], field.Length > 1 ? field[1] : "");
                    Wait(FrameTime);
                    return true;
                case "key":
                    var key = rest.Split(' ');
                    // Key names parse case-insensitively; an unknown name or bad seconds value
                    // throws out of Execute.
                    var code = Enum.Parse<KeyCode>(key[0], true);
                    // Held for the given seconds, one frame by default, then released.
                    Input.SetKey(code, true);
                    Wait(key.Length > 1 ? float.Parse(key[1], CultureInfo.InvariantCulture) : FrameTime);
                    Input.SetKey(code, false);
                    return true;
                case "stick":
                    var stick = rest.Split(' ');
                    var joystick = Scene.MainGameWindow.InputSetting.Joystick;
                    // Sets the joystick's horizontal value, holds it for the given time, then
                    // returns it to 0.
                    joystick.Horizontal = float.Parse(stick[0], CultureInfo.InvariantCulture);
                    Wait(stick.Length > 1 ? float.Parse(stick[1], CultureInfo.InvariantCulture) : FrameTime);
                    joystick.Horizontal = 0;
                    return true;
                case "wait":
                    // A value that is not a number throws FormatException.
                    Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A button press: calls the public method on the first active component that has it, with the
        /// arguments in turn, each as an int, bool, string or the name of a GameObject.
        /// </summary>
        public void Click(string method, params string[] arguments)
        {
            // The component list is taken once, with inactive objects left out, then searched in
            // root and hierarchy order.
            foreach (var component in PlayerLoop.RootObjects.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>()).ToList())
            {
                foreach (var m in component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == method))
                {
                    var parameters = m.GetParameters();
                    var given = arguments.Length;
                    // A method fits when it has at least as many parameters as arguments and every
                    // parameter past them is optional; for example, click Foo 3 matches Foo(int a,
                    // bool b = false) with b left false.
                    if (parameters.Length < given || parameters.Skip(given).Any(p => !p.IsOptional))
                        continue;
                    var args = parameters.Select((p, i) => i < given ? Convert(arguments[i], p.ParameterType) : p.DefaultValue).ToArray();
                    try
                    {
                        m.Invoke(component, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException);
                    }
                    // Returns after the first fitting method even when it threw; the inner
                    // exception is logged, not rethrown.
                    return;
                }
            }
            Console.WriteLine($"(no active button does {method})");
        }

        /// <summary>Selects the input field and types the text into it.</summary>
        public void Type(string fieldName, string text)
        {
            // Find prefers an active object of that name, and typing goes only into a field that
            // is active in the hierarchy.
            var field = Find(fieldName)?.GetComponent<InputField>();
            if (null == field || !field.gameObject.activeInHierarchy)
            {
                Console.WriteLine($"(no input field {fieldName} on screen)");
                return;
            }
            // Selected first, so Screen's focus line shows the field.
            EventSystem.current.SetSelectedGameObject(field.gameObject);
            field.text = text;
        }

        public static GameObject Find(string name)
        {
            // Searches inactive objects too; an active match wins, then the first inactive one,
            // and null when the name is absent.
            var all = PlayerLoop.RootObjects.SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject).ToList();
            return all.FirstOrDefault(g => g.name == name && g.activeInHierarchy) ?? all.FirstOrDefault(g => g.name == name);
        }

        private static object Convert(string argument, System.Type type)
        {
            // A GameObject argument is looked up by name and may be null.
            if (type == typeof(GameObject))
                return Find(argument);
            if (type == typeof(bool))
                return bool.Parse(argument);
            if (type == typeof(string))
                return argument;
            // Other types such as int go through ChangeType with the invariant culture, so
            // decimals always use a dot.
            return System.Convert.ChangeType(argument, type, CultureInfo.InvariantCulture);
        }

        /// <summary>Which windows and popups are open, every visible text, and what the stage shows.</summary>
        public string Screen()
        {
            var sb = new StringBuilder();
            sb.AppendLine("== screen ==");
            // Names of listed windows and popups that are shown, which needs their parents active
            // too.
            var open = Scene.Screens.Where(s => s.activeInHierarchy).Select(s => s.name).ToList();
            sb.AppendLine("open: " + (open.Count > 0 ? string.Join(", ", open) : "-"));
            var texts = Scene.Canvas.GetComponentsInChildren<Text>().Where(t => t.text.Length > 0);
            // Only non-empty texts under active objects; a text whose colour has r 1 and g 0 is
            // tagged (red).
            sb.AppendLine("texts: " + string.Join(" | ", texts.Select(t => $"{t.name}={t.text.Replace("\n", " ")}{(t.color.g == 0 && t.color.r == 1 ? "(red)" : "")}")));
            var fields = Scene.Canvas.GetComponentsInChildren<InputField>();
            if (fields.Length > 0)
                sb.AppendLine("fields: " + string.Join(" | ", fields.Select(f => $"{f.name}=[{(f.contentType == InputField.ContentType.Password ? new string('*', f.text.Length) : f.text)}]")));
            var fade = DrRoot.Instance.FadeInOutImage;
            if (fade.gameObject.activeInHierarchy)
                sb.AppendLine($"fade: {fade.color.a:0.00}");
            var selected = EventSystem.current?.currentSelectedGameObject;
            if (null != selected)
                sb.AppendLine("focus: " + selected.name);
            var game = DrRoot.Instance.Scene_MainGame;
            // The stage lines appear only while the main game scene object is active.
            if (game.gameObject.activeInHierarchy)
            {
                var runner = game.GetComponentInChildren<DrMainActor>();
                // Runner x is 0 when no runner exists yet; distances below are measured from it.
                var x = null == runner ? 0 : runner.transform.position.x;
                var answers = game.Quiz.AnswerRoot.GetComponentsInChildren<TextMeshPro>().Select(t => $"{lane(t.transform.position.z)}:{t.text}");
                // Up to four traps and visible coins, from 0.5 behind to 30 ahead of the runner,
                // nearest first, each with its kind, lane and distance in whole metres.
                var ahead = (null == game.Background ? new Component[0] : game.Background.GetComponentsInChildren<DrTrapObject>().Cast<Component>()
                        .Concat(game.Background.GetComponentsInChildren<DrPickObject>().Where(c => c.MeshRenderer.enabled)))
                    .Where(c => c.transform.position.x > x - 0.5f && c.transform.position.x < x + 30).OrderBy(c => c.transform.position.x).Take(4)
                    .Select(c => $"{(c is DrTrapObject t ? t.PrefabType.ToString() : "coin")} {lane(c.transform.position.z)} {c.transform.position.x - x:0}m");
                var curve = CurvedWorldController.Instance;
                // Stage numbers print one-based: main stage One with sub-stage Two prints 1-2.
                sb.AppendLine($"stage: {(int)DrNetDataCenter.MainStage + 1}-{(int)DrNetDataCenter.SubStage + 1}  runner lane {(null == runner ? "-" : lane(runner.transform.position.z))} (z {runner?.transform.position.z:0.00})"
                    + $"  candies {game.StageInfo.CandyItemCount}  bend {curve.bendHorizontalSize:0.0}/{curve.bendVerticalSize:0.0}");
                sb.AppendLine($"answers: {string.Join("  ", answers)}  ahead: {string.Join(", ", ahead)}");
                var edit = game.EditBackground;
                sb.AppendLine($"map: coins {count<DrPickObject>(game.Background)} traps {count<DrTrapObject>(game.Background)}"
                    + $"  edit background: coins {count<DrPickObject>(edit.gameObject)} traps {count<DrTrapObject>(edit.gameObject)}");
            }
            return sb.ToString();
        }

        /// <summary>L, C or R: the lane nearest to z (left is the larger z).</summary>
        private static string lane(float z) => z > 1.5f ? "L" : z < -0.6f ? "R" : "C";

        /// <summary>
        /// Counts components of T under root, inactive ones included; a null root counts 0.
        /// </summary>
        private static int count<T>(GameObject root) => null == root ? 0 : root.GetComponentsInChildren<T>(true).Length;
    }
}
