/// <summary>
/// UI sounds known to AudioManager.PlayDefaultUISound; Custom means a clip given by name.
/// </summary>
public enum AudioClipType
{
    DefaultButton,
    DefaultClick,
    DefaultCloseButton,
    DefaultWindowOpen,
    DefaultWindowClose,
    LoadingWindowOpen,
    LoadingWindowClose,
    AppearObject,
    AppearRoads,
    ApprearPlants,
    GirlHmm,
    GirlJoy,
    GirlSad,
    Custom
}
