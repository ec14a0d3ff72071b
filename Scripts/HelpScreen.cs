/*
 * A menu screen that adds nothing to MenuScreen's behaviour.
 */
using UnityEngine;

public class HelpScreen : MenuScreen
{
}
