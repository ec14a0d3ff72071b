/*
 * Game services class that adds nothing of its own and inherits all behaviour from
 * RemoteGameServicesBase.
 */
using UnityEngine;
using Prime31;

public class GameCenter : RemoteGameServicesBase
{
}
