using UnityEngine;


/// <summary>
/// This class allows multiple references to one GUIAccessor
/// </summary>
class GUIAccessorBase : MonoBehaviour
{
}
