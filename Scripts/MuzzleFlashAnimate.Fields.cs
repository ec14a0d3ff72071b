/*
 * Gives each MuzzleFlashAnimate instance a private Transform field.
 */
using UnityEngine;

public partial class MuzzleFlashAnimate
{
    private Transform myTransform;
}
