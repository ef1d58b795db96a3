/*
 * A scene root that marks itself as the current scene when enabled. It keeps named child
 * GameObjects as groups that other objects can be parented under.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zensator
{
    public class JScene : MonoBehaviour
    {
        public static JScene Current;
        /// <summary>
        /// JSceneManager uses this name as the scene's key, so renaming changes how the scene is
        /// found.
        /// </summary>
        public string Name
        {
            get
            {
                return gameObject.name;
            }
            set
            {
                gameObject.name = value;
            }
        }

        public virtual void OnEnable()
        {
            Current = this;
        }

        public virtual void OnDisable()
        {
        }

        /// <summary>
        /// Adding a name again replaces the dictionary entry with the new child.
        /// </summary>
        public void AddGroupGameObject(string groupName)
        {
            var gameObject = new GameObject(groupName);
            gameObject.transform.parent = transform;
            _groupGameObjects[groupName] = gameObject;
        }

        public GameObject GetGroupGameObject(string groupName)
        {
            if (_groupGameObjects.ContainsKey(groupName))
            {
                return _groupGameObjects[groupName];
            }
            return null;
        }

        /// <summary>
        /// The group must exist first; GetGroupGameObject returns null for an unknown name.
        /// </summary>
        public void AttachToGroup(string groupName, GameObject go)
        {
            var groupGameObject = GetGroupGameObject(groupName);
            go.transform.parent = groupGameObject.transform;
        }

        public void ClearGroups()
        {
            foreach (var obj in _groupGameObjects.Values)
            {
                Destroy(obj);
            }
            _groupGameObjects.Clear();
        }

        protected Dictionary<string, GameObject> _groupGameObjects = new();
    }
}
