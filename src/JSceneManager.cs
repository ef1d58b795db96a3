/*
 * Switches between scenes that are child objects of this manager. Awake collects every JScene
 * child, including inactive ones, keyed by GameObject name, and deactivates all but StartScene.
 * Start then switches to StartScene. ChangeScene hides the active scene, shows the new one and
 * runs the callback; JScene.Current tracks the active scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Zensator
{
    public class JSceneManager : MonoBehaviour
    {
        public IDictionary<string, JScene> Scenes
        {
            get
            {
                return _scenes;
            }
        }

        public JScene ActiveScene
        {
            get
            {
                return JScene.Current;
            }
            set
            {
                JScene.Current = value;
            }
        }

        public JScene StartScene
        {
            get
            {
                return _startScene;
            }
        }

        public void Awake()
        {
            Instance = this;
            collect_scenes();
        }

        public virtual void Start()
        {
            if (StartScene != null)
            {
                // WrapErrors handles the returned task, since Start cannot await it.
                ChangeScene(StartScene, null, null, false).WrapErrors();
            }
        }

        public void AddScene(JScene scene)
        {
            // A second scene with the same name overwrites the first.
            _scenes[scene.Name] = scene;
        }

        public void RemoveScene(JScene scene)
        {
            if (null == scene)
            {
                return;
            }
            _scenes.TryRemove(scene.Name);
            Destroy(scene.gameObject);
        }

        public JScene FindScene(string key)
        {
            JScene result;
            _scenes.TryGetValue(key, out result);
            return result;
        }

        public JScene GetFirstScene()
        {
            // Which scene counts as first follows the dictionary's enumeration order.
            return _scenes.Values.FirstOrDefault();
        }

        protected void collect_scenes()
        {
            // Passing true includes scenes on inactive children.
            foreach (var scene in GetComponentsInChildren<JScene>(true))
            {
                AddScene(scene);
            }
            foreach (var scene in _scenes.Values)
            {
                if (StartScene != scene)
                {
                    scene.gameObject.SetActive(false);
                }
            }
        }

        public async Task<bool> ChangeScene(string scene_name, Action fun_changed = null, Action<float> fun_progress = null, bool use_fade = false)
        {
            return await ChangeScene(FindScene(scene_name), fun_changed, fun_progress, use_fade);
        }

        public async Task<bool> ChangeScene<T>(Action fun_changed = null, Action<float> fun_progress = null, bool use_fade = false) where T : JScene
        {
            // Looks up the type name, so the scene GameObject must be named exactly after its
            // class.
            return await ChangeScene(typeof(T).Name, fun_changed, fun_progress, use_fade);
        }

        public async Task<bool> ChangeScene(JScene scene, Action fun_changed = null, Action<float> fun_progress = null, bool use_fade = false)
        {
            if (null == scene)
            {
                JLogger.WriteError("NULL scene");
                return false;
            }
            // A request for the active scene re-enables it but returns false, so callers can tell
            // that no switch happened.
            if (ActiveScene == scene)
            {
                ActiveScene.gameObject.SetActive(true);
                return false;
            }
            if (ActiveScene != null)
            {
                ActiveScene.gameObject.SetActive(false);
            }
            // Current is set before activation. The new scene's OnEnable also sets Current to the
            // same value.
            ActiveScene = scene;
            if (scene != null)
            {
                scene.gameObject.SetActive(true);
            }
            if (fun_changed != null)
            {
                fun_changed();
            }
            return true;
        }

        public static JSceneManager Instance;

        protected JScene _startScene;

        public IDictionary<string, JScene> _scenes = new Dictionary<string, JScene>();
    }
}
