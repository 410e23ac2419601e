/*
 * Registers the core game services with Zenject as single shared instances, and sets up pooled
 * factories for wall and path objects built from the prefabs in the injected Settings.
 */
using Zenject;

public class GameInstaller : MonoInstaller
{
    #region Inject
    [Inject]
    private Settings _settings;
    #endregion Inject

    #region Zenject
    public override void InstallBindings()
    {
        // BindInterfacesAndSelfTo also binds implemented interfaces such as IInitializable, which
        // is how DataManager's Initialize gets called.
        Container.BindInterfacesAndSelfTo<GameManager>().AsSingle();
        Container.BindInterfacesAndSelfTo<PlayerSettings>().AsSingle();
        Container.BindInterfacesAndSelfTo<ResourceManager>().AsSingle();
        Container.BindInterfacesAndSelfTo<DataManager>().AsSingle();
        Container.BindInterfacesAndSelfTo<MazeGenerator>().AsSingle();
        Container.BindInterfacesAndSelfTo<FileDataHandler>().AsSingle();
        _InstallFactory();
    }
    #endregion Zenject

    #region Methods
    #region Private
    private void _InstallFactory()
    {
        // Each pool creates 100 instances up front from its prefab and parents them under a
        // transform group named after the kind of object.
        Container.BindFactory<Wall, Wall.Factory>()
            .FromPoolableMemoryPool<Wall, WallPool>(poolBinder => poolBinder
                .WithInitialSize(100)
                .FromComponentInNewPrefab(_settings.wallPrefab)
                .UnderTransformGroup("Wall"));
        Container.BindFactory<PathSelectable, PathSelectable.Factory>()
            .FromPoolableMemoryPool<PathSelectable, PathPool>(poolBinder => poolBinder
                .WithInitialSize(100)
                .FromComponentInNewPrefab(_settings.pathPrefab)
                .UnderTransformGroup("Path"));
    }
    #endregion Private
    #endregion Methods


    #region Sub Class
    /// <summary>
    /// Filled in the inspector and bound as an instance by GameSettingInstaller, which is what
    /// supplies the _settings field above.
    /// </summary>
    [System.Serializable]
    public class Settings
    {
        public UnityEngine.GameObject wallPrefab;
        public UnityEngine.GameObject pathPrefab;
    }

    private class WallPool : MonoPoolableMemoryPool<IMemoryPool, Wall> { }
    private class PathPool : MonoPoolableMemoryPool<IMemoryPool, PathSelectable> { }
    #endregion Sub Class
}
