/*
 * Adds nothing to IVGameSceneManager, giving the 3D scene its own type.
 */
using UnityEngine;

#pragma warning disable 0168
#pragma warning disable 0219
#pragma warning disable 414
#pragma warning disable 649

public class IVGame3DSceneManager : IVGameSceneManager
{
}
