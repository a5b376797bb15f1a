/// <summary>
/// The scenes IVSceneController changes to.
/// </summary>
public enum IVSceneEnum
{
    INTRO_SCENE,
    MAIN_SCENE,
    DRIVINGRANGES_SCENE,
    DRIVINGRANGES3D_SCENE,
    NEARPIN3D_SCENE,
    PUTTINGPRACTICE_SCENE,
    GAME_SCENE,
    GAME3D_SCENE,
    MULTI_SCENE,
}
