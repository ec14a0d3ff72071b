using UnityEngine;

/// <summary>
/// Scene marker: ArenaManager sends villains with no target to the nearest one.
/// </summary>
public class VillainDestination : MonoBehaviour
{
}
