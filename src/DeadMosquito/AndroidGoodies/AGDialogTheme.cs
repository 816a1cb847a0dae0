/*
 * Lists the dialog theme choices as integer values: Default is -1, Light is 0 and Dark is 1.
 */
using DeadMosquito.AndroidGoodies.Internal;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadMosquito.AndroidGoodies
{
    public enum AGDialogTheme
    {
        Default = -1,
        Light = 0,
        Dark = 1
    }
}
