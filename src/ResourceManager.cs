/*
 * Central source for in-game objects. The maze and effect prefabs are instantiated through the
 * DiContainer so their [Inject] fields are filled, while paths and walls come from their Zenject
 * factories. Every property read creates or spawns a new object, so callers must keep the result
 * rather than read the property twice.
 */
using System;
using UnityEngine;
using Zenject;

public class ResourceManager : IDisposable, IInitializable
{
    [Inject]
    private Settings _settings;
    [Inject]
    private DiContainer _diContainer;
    [Inject]
    private PathSelectable.Factory _pathFactory;
    [Inject]
    private Wall.Factory _wallFactory;

    /// <summary>
    /// Settings arrives through the constructor and again through field injection, so it is set
    /// before any property is read.
    /// </summary>
    public ResourceManager(Settings settings)
    {
        _settings = settings;
    }

    public Maze Maze
    {
        get
        {
            return _diContainer.InstantiatePrefab(_settings.mazePrefab).GetComponent<Maze>();
        }
    }

    public PathSelectable Path
    {
        get
        {
            return _pathFactory.Create();
        }
    }
	
    public Wall Wall
	{
        get
        {
            return _wallFactory.Create();
        }
    }

    public GameObject Dust
	{
        get
        {
            return _diContainer.InstantiatePrefab(_settings.dustPrefab);
        }
    }
	
	public GameObject SuccessParticle
	{
        get
		{
            return _diContainer.InstantiatePrefab(_settings.successPrefab);
        }
    }

    public void Initialize()
    {

    }

    public void Dispose()
    {
    }

    [System.Serializable]
    public class Settings
    {
        [Header("InGame ")]
        public GameObject mazePrefab;
        public GameObject dustPrefab;
        public GameObject successPrefab;
    }
}
