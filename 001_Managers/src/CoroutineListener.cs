/*
 * An empty MonoBehaviour; everything it offers, such as StartCoroutine, comes from MonoBehaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Managers
{
    public class CoroutineListener : MonoBehaviour
    {
    }
}
