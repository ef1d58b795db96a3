// Stand-in for the on-screen joystick asset: a component whose Horizontal axis (-1..1) the host sets.
using UnityEngine;

public class Joystick : MonoBehaviour
{
    public float Horizontal { get; set; }
}
