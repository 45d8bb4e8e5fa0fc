/*
 * Names controller families with numeric codes spaced by tens, where Count sits one above
 * Keyboard.
 */
using UnityEngine;

namespace Dorretix
{
    public enum ControllerType
	{
        None = 0,
        Microsoft = 10,
        Sony = 20,
        Nintendo = 30,
        Keyboard = 100,
        Count = 101
    }
}
