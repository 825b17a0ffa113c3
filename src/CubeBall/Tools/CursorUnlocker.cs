/*
 * Declares a component with no members, so it adds no behaviour.
 */
using UnityEngine;

namespace CubeBall.Tools
{
    public class CursorUnlocker : MonoBehaviour {}
}
