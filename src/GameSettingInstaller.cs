/*
 * Holds the inspector-edited settings groups in a ScriptableObject asset and binds each one as an
 * instance, so classes such as GameInstaller can inject their own Settings.
 */
using UnityEngine;
using Zenject;

[CreateAssetMenu(fileName = "GameSettingInstaller", menuName = "Installers/GameSettingInstaller")]
public class GameSettingInstaller : ScriptableObjectInstaller<GameSettingInstaller>
{
    #region SerializeField
    public GameInstaller.Settings GameInstaller;
    public AudioHandler.Settings AudioHandler;
    public ResourceManager.Settings ResourceInstaller;
    public FixedCam.Settings MainCamera;
    public PlayerSettings.Settings PlayerSetting;
    #endregion SerializeField

    #region Zenject
    /// <summary>
    /// Each group is bound under its own type, so a single instance of each type serves every
    /// injection of it.
    /// </summary>
    public override void InstallBindings()
    {
        Container.BindInstance(this.GameInstaller);
        Container.BindInstance(this.AudioHandler);
        Container.BindInstance(ResourceInstaller);
        Container.BindInstance(MainCamera);
        Container.BindInstance(PlayerSetting);
    }
	#endregion Zenject
}
