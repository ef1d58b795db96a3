/*
 * Base component for game objects: it reaches the root and both scenes through DrRoot.Instance on
 * each access and offers a virtual Destroy that does nothing by default.
 */
using UnityEngine;

namespace Zensator.DreamRunning
{
    public class DrBaseObject : MonoBehaviour
    {
        public DrRoot Root => DrRoot.Instance;
        public DrScene_Lobby Scene_Lobby => Root.Scene_Lobby;
        public DrScene_MainGame Scene_MainGame => Root.Scene_MainGame;
        
        public virtual void Destroy()
        {}
    }
}
