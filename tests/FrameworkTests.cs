/*
 * Xunit checks of the framework classes: scenes and scene groups, windows with open and close,
 * focus and button locks, list items, the loading window, the string-keyed event registry and
 * JUtil helpers. Each test runs inside a Play fixture, whose Host advances frames and game time,
 * with the lobby scene loaded and a canvas to hang UI under. Destroying is deferred to the end of
 * a frame. So before checking that an object compares equal to null or that its children are gone,
 * tests wait one Example.Host.FrameTime. Static hooks a test sets, such as OnFocusWindow, are
 * reset before it ends.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Zensator.DreamRunning.Tests
{
    public class FrameworkTests : Play
    {
        /// <summary>
        /// Makes a UI object and parents it with worldPositionStays false. Its local position and
        /// scale stay as created and are not recomputed against the parent's position and scale.
        /// </summary>
        private static GameObject ui(string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go;
        }

        private static Button button(string name, Transform parent) => ui(name, parent).AddComponent<Button>();

        [Fact]
        public void Scene_manager_changes_adds_finds_and_removes_scenes()
        {
            var manager = JSceneManager.Instance;
            var lobby = DrRoot.Instance.Scene_Lobby;
            Assert.Same(lobby, manager.GetFirstScene());
            Output();
            // An unknown name returns false and logs NULL scene, and asking for the scene already
            // shown also returns false.
            Assert.False(manager.ChangeScene("Nowhere").Result);
            Assert.Contains("NULL scene", Output());
            Assert.False(manager.ChangeScene(lobby).Result);

            var other = new GameObject("TestScene");
            // The new scene starts inactive, and the change below is what activates it.
            other.SetActive(false);
            var scene = other.AddComponent<JScene>();
            manager.AddScene(scene);
            Assert.Same(scene, manager.FindScene("TestScene"));
            var changed = false;
            // A successful change runs the callback, activates the new scene, deactivates the
            // lobby and updates JScene.Current. Switching back by type then hides the test scene
            // again.
            Assert.True(manager.ChangeScene("TestScene", () => changed = true).Result);
            Assert.True(changed && other.activeSelf && !lobby.gameObject.activeSelf);
            Assert.Same(scene, JScene.Current);
            Assert.True(manager.ChangeScene<DrScene_Lobby>().Result);
            Assert.False(other.activeSelf);

            // RemoveScene drops the entry at once, but the object is destroyed only at frame end,
            // hence the wait before the null check.
            manager.RemoveScene(scene);
            Assert.Null(manager.FindScene("TestScene"));
            Host.Wait(Example.Host.FrameTime);
            Assert.True(scene == null);
        }

        [Fact]
        public void Scene_groups_hold_attached_objects_until_cleared()
        {
            var scene = DrRoot.Instance.Scene_Lobby;
            // A group is a child object of the scene, attaching reparents the member under it, and
            // an unknown group name gives null.
            scene.AddGroupGameObject("Enemies");
            var group = scene.GetGroupGameObject("Enemies");
            Assert.Same(scene.transform, group.transform.parent);
            var member = new GameObject("Member");
            scene.AttachToGroup("Enemies", member);
            Assert.Same(group.transform, member.transform.parent);
            Assert.Null(scene.GetGroupGameObject("Friends"));

            // ClearGroups forgets the names at once, while the group object and its attached
            // member are destroyed only after a frame.
            scene.ClearGroups();
            Assert.Null(scene.GetGroupGameObject("Enemies"));
            Host.Wait(Example.Host.FrameTime);
            Assert.True(group == null && member == null);
        }

        [Fact]
        public void Window_opens_closes_toggles_and_moves()
        {
            var window = ui("TestWindow", Host.Scene.Canvas.transform).AddComponent<JWindow_base>();
            window.Close();
            Assert.False(window.gameObject.activeSelf);
            window.Open();
            Assert.True(window.gameObject.activeSelf);
            // ToggleOpenClose returns the new state: from open it closes and returns false, then
            // it opens again and returns true. Given a child, it toggles that child and leaves the
            // window as it is.
            Assert.False(window.ToggleOpenClose());
            Assert.True(window.ToggleOpenClose());
            var child = ui("Child", window.transform);
            Assert.False(window.ToggleOpenClose(child));
            Assert.False(child.activeSelf);
            window.SetPosition(new Vector3(30, 40, 0));
            // Comparing as Vector2 drops the z component, so only the 30 and 40 are checked.
            Assert.Equal(new Vector2(30, 40), window.RectTransform.anchoredPosition);

            JWindow_base focused = null;
            // OnFocusWindow is static, so it is set back to null at the end to keep this lambda
            // out of later tests.
            JWindow_base.OnFocusWindow = w => focused = w;
            window.OnPointerDown(new PointerEventData(EventSystem.current));
            Assert.Same(window, focused);
            focused = null;
            window.UsingFocusWindow = false;
            // With UsingFocusWindow off, a pointer press no longer reports the window.
            window.OnPointerDown(new PointerEventData(EventSystem.current));
            Assert.Null(focused);
            JWindow_base.OnFocusWindow = null;
        }

        [Fact]
        public void Button_lock_disables_buttons_until_unlocked_or_timed_out()
        {
            var window = ui("TestWindow", Host.Scene.Canvas.transform).AddComponent<JWindow_base>();
            var groupA = ui("GroupA", window.transform).transform;
            var groupB = ui("GroupB", window.transform).transform;
            var buttons = new[] { button("A1", groupA), button("A2", groupA), button("B1", groupB) };

            var timedOut = false;
            // A one-second lock disables the buttons in both nested groups. After 1.1 s the
            // timeout callback has run and every button is enabled again.
            window.ButtonLock(1, () => timedOut = true);
            Assert.All(buttons, b => Assert.False(b.interactable));
            Do("wait 1.1");
            Assert.True(timedOut);
            Assert.All(buttons, b => Assert.True(b.interactable));

            timedOut = false;
            // Without a duration the lock returns an id. The first ButtonUnlock with it returns
            // false and the second returns true. After that the buttons are enabled and a 10.5 s
            // wait brings no timeout callback.
            var id = window.ButtonLock(() => timedOut = true);
            Assert.False(window.ButtonUnlock(id));
            Assert.True(window.ButtonUnlock(id));
            Assert.All(buttons, b => Assert.True(b.interactable));
            Do("wait 10.5");
            Assert.False(timedOut);

            // With A1 selected, DisableGroupButton disables A1 and A2, the buttons under A1's
            // parent, and leaves B1 alone. DisableButton then reaches all three.
            EventSystem.current.SetSelectedGameObject(buttons[0].gameObject);
            window.DisableGroupButton();
            Assert.Equal(new[] { false, false, true }, buttons.Select(b => b.interactable));
            window.EnableGroupButton();
            Assert.All(buttons, b => Assert.True(b.interactable));
            window.DisableButton();
            Assert.All(buttons, b => Assert.False(b.interactable));
            window.EnableButton();
            Assert.All(buttons, b => Assert.True(b.interactable));
        }

        [Fact]
        public void List_items_are_added_found_and_removed()
        {
            var list = ui("List", Host.Scene.Canvas.transform).transform;
            // The list is scaled by 2 and the prefab sits at (5, 5, 0), yet AddListItem must give
            // each instance local position zero and scale one under the list.
            list.localScale = new Vector3(2, 2, 2);
            var prefab = ui("Item", Host.Scene.Assets.transform);
            prefab.transform.localPosition = new Vector3(5, 5, 0);
            prefab.AddComponent<JListItem_base>();

            var first = JWindow_base.AddListItem<JListItem_base>(prefab, list);
            JWindow_base.AddListItem<JListItem_base>(prefab, list, false);
            Assert.Same(list, first.transform.parent);
            Assert.Equal((Vector3.zero, Vector3.one), (first.transform.localPosition, first.transform.localScale));
            Assert.Equal(2, JWindow_base.GetListItems<JListItem_base>(list).Count());

            // Removing and clearing destroy at frame end, so the counts are read after a wait.
            JWindow_base.RemoveListItem<JListItem_base>(list, item => item == first);
            Host.Wait(Example.Host.FrameTime);
            Assert.Single(JWindow_base.GetListItems<JListItem_base>(list));
            JWindow_base.ClearListItem(list);
            Host.Wait(Example.Host.FrameTime);
            Assert.Equal(0, list.childCount);
        }

        [Fact]
        public void Loading_window_shows_progress_in_percent()
        {
            var go = ui("Loading", Host.Scene.Canvas.transform);
            // The object stays inactive while the component is added and its slider and text are
            // assigned. Its enable step, which makes it Instance and shows 0 %, therefore runs
            // only once both fields exist.
            go.SetActive(false);
            var loading = go.AddComponent<JWindow_Loading>();
            loading.LoadingSlider = ui("Bar", go.transform).AddComponent<Slider>();
            loading.LoadingPercent = ui("Percent", go.transform).AddComponent<Text>();
            go.SetActive(true);
            Assert.Same(loading, JWindow_Loading.Instance);
            Assert.Equal("0 %", loading.LoadingPercent.text);
            // 0.456 is 45.6 %, shown rounded to 46 %, while the slider takes the fraction
            // unchanged.
            loading.SetProgress(0.456f);
            Assert.Equal(("46 %", 0.456f), (loading.LoadingPercent.text, loading.LoadingSlider.value));
        }

        [Fact]
        public void Events_run_each_registration_of_their_own_argument_types()
        {
            var calls = new List<string>();
            System.Action<int> onInt = i => calls.Add("int " + i);
            JEventHandler.RegisterEvent("TestEvent", onInt);
            // The same delegate registered twice runs twice per call. A (string, int) handler
            // under the same name runs only for calls with those argument types. An unknown name
            // does nothing. One Unregister removes one of the two int registrations, so 4 is
            // logged once.
            JEventHandler.RegisterEvent("TestEvent", onInt);
            JEventHandler.RegisterEvent<string, int>("TestEvent", (s, i) => calls.Add(s + i));
            JEventHandler.ExecuteEvent("TestEvent", 1);
            JEventHandler.ExecuteEvent("TestEvent", "two", 2);
            JEventHandler.ExecuteEvent("Unknown", 3);
            JEventHandler.UnregisterEvent("TestEvent", onInt);
            JEventHandler.ExecuteEvent("TestEvent", 4);
            Assert.Equal(new[] { "int 1", "int 1", "two2", "int 4" }, calls);
        }

        [Fact]
        public void Util_rules()
        {
            // Text that is not a number, and the empty string, both give 0.
            Assert.Equal((12, 0, 0), ("12".ToInt(), "열둘".ToInt(), "".ToInt()));
            // EaseOutCirc over a duration of 1 gives 0 at time 0 and 1 past the end. Halfway it
            // gives sqrt(1 - 0.5²) ≈ 0.866.
            Assert.Equal(0f, JUtil.GetEaseCurveValue(eEaseCurveType.EaseOutCirc, 0, 1));
            Assert.Equal(1f, JUtil.GetEaseCurveValue(eEaseCurveType.EaseOutCirc, 3, 1));
            Assert.InRange(JUtil.GetEaseCurveValue(eEaseCurveType.EaseOutCirc, 0.5f, 1), 0.86f, 0.87f);
            var ids = Enumerable.Range(0, 100).Select(_ => JUtil.CreateUniqueId()).ToList();
            Assert.Equal(100, ids.Distinct().Count());

            var items = Enumerable.Range(0, 20).ToList();
            items.Shuffle();
            Assert.Equal(Enumerable.Range(0, 20), items.OrderBy(i => i));
            // Twenty items keep their values after Shuffle. For a uniform shuffle, keeping the
            // original order has a chance of 1 in 20!, so the NotEqual check practically never
            // fails by accident.
            Assert.NotEqual(Enumerable.Range(0, 20), items);
            IDictionary<string, int> map = new Dictionary<string, int> { ["a"] = 1 };
            // TryRemove reports whether the key was there: true the first time, false once it is
            // gone.
            Assert.True(map.TryRemove("a"));
            Assert.False(map.TryRemove("a"));

            var parent = ui("Parent", Host.Scene.Canvas.transform).transform;
            ui("A", parent);
            ui("B", parent);
            // With false the children stay until the frame ends, and with true they are removed at
            // once.
            JUtil.DestroyAllChildren(parent, false);
            Assert.Equal(2, parent.childCount);
            Host.Wait(Example.Host.FrameTime);
            Assert.Equal(0, parent.childCount);
            ui("C", parent);
            JUtil.DestroyAllChildren(parent, true);
            Assert.Equal(0, parent.childCount);
        }
    }
}
