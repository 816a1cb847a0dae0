/*
 * Declares the picked-image encoding formats and the result size options; each size's integer
 * value matches the number in its name, and Original is 0.
 */
using DeadMosquito.AndroidGoodies.Internal;
using JetBrains.Annotations;
using UnityEngine;

namespace DeadMosquito.AndroidGoodies
{
    [PublicAPI]
    public enum ImageFormat
    {
        [PublicAPI] PNG,
        [PublicAPI] JPEG
    }

    [PublicAPI]
    public enum ImageResultSize
    {
        [PublicAPI] Original = 0,
        [PublicAPI] Max256 = 256,
        [PublicAPI] Max512 = 512,
        [PublicAPI] Max1024 = 1024,
        [PublicAPI] Max2048 = 2048
    }
}
