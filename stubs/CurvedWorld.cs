// Stand-in for the Curved World asset (AmazingAssets.CurvedWorld): the renderer controller that bends the world.
// Nothing is drawn here; it keeps the bend sizes the game sets. Instance is the controller enabled last.
using UnityEngine;

namespace AmazingAssets.CurvedWorld
{
    public class CurvedWorldController : MonoBehaviour
    {
        public static CurvedWorldController Instance;

        public float bendHorizontalSize;
        public float bendVerticalSize;

        private void OnEnable()
        {
            Instance = this;
        }
    }
}
