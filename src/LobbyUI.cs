/*
 * Lobby screen, shown only in the Lobby state, with buttons for the no-ads purchase and the
 * settings panel, plus a maze tool driven from the inspector. Toggling temp_isEditMode generates a
 * random maze of temp_size and hands it to GameManager. Toggling temp_Save writes GameManager's
 * active maze to a file under an index kept per maze size.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UniRx;
using DG.Tweening;
using System;

public class LobbyUI : MonoBehaviour, IInitializable
{	
    [Inject]
    private GameManager _gameManager;
	[Inject]
	private DataManager _dataManager;
    [Inject]
    private ThirdPartyManager _thirdPartyManager;

    [Header("Map Generator")]
    [SerializeField]
    private BoolReactiveProperty temp_isEditMode;
	
	[SerializeField]
	private BoolReactiveProperty temp_Save;
	
	[SerializeField]
	private int temp_size;
	
	[SerializeField]
	private bool temp_isChallenge;
	
	[SerializeField]
	private MazeMode temp_mode;
	
	private Maze temp_generatedMaze;
    private MazeGenerator temp_mazeGenerator;

	[Header("UI Settings")]
	[SerializeField]
	private Button _noadsBtn;
    [SerializeField]
    private Button _settingsBtn;
    [SerializeField]
    private RectTransform _settingsPanel;
	
	private int _lastSize;
	private int _lastIdx;

	private void Awake()
	{
	}
	
	/// <summary>
	/// The button is hidden again on each enable from the saved no-ads flag. RemoveNoAdsBtn covers
	/// a purchase made while the lobby is already showing.
	/// </summary>
	private void OnEnable()
	{
		if (_dataManager.IsNoAds)
		{
			_noadsBtn.gameObject.SetActive(false);
		}
	}

	public void Initialize()
    {
        _gameManager.stateSubject.Subscribe(_OnGameStateChange);
		
        temp_isEditMode = new BoolReactiveProperty();
        temp_Save = new BoolReactiveProperty();
        temp_isEditMode.Subscribe(_Temp_GenerateMaze);
        temp_Save.Subscribe(_Temp_SaveMaze);
        // The generator is created after both subscriptions, so any value pushed while subscribing
        // hits the null checks in the handlers and nothing is generated or saved at startup.
        temp_mazeGenerator = new MazeGenerator();
    }



    private void _OnGameStateChange(GameStates state)
    {
        if (state != GameStates.Lobby)
        {
            gameObject.SetActive(false);
            return;
        }
         
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The bool is ignored, so any change of temp_isEditMode regenerates. The previous maze is
    /// destroyed before the new one is passed on.
    /// </summary>
    private void _Temp_GenerateMaze(bool a)
    {
        if (temp_mazeGenerator == null)
        {
            return;
        }

        if (temp_generatedMaze != null)
        {
            temp_generatedMaze.DestroyMaze();
        }

        var mazeSerialize = new MazeSerialize();

		mazeSerialize.size = temp_size;
		
		mazeSerialize.mode = (int)MazeMode.Normal;
		
		mazeSerialize.TransformArray(temp_mazeGenerator.GenerateMaze(temp_size));
		
        _gameManager._TempPrepareInGameResource(mazeSerialize);
    }
	
	private void _Temp_SaveMaze(bool a)
    {
        if (temp_mazeGenerator == null)
        {
            return;
        }
		
		// Indices count up per maze size and restart when the size changes: three saves at size 5
		// use 0, 1 and 2, then a save at size 7 uses 0.
		int idx = _lastIdx;
		
		if (_gameManager.ActiveMaze.size != _lastSize)
		{
			idx = _lastIdx = 0;
			_lastSize = _gameManager.ActiveMaze.size;
		}
		
		_lastIdx++;

		_dataManager.SaveMazeDataToFile(_gameManager.ActiveMaze, idx, temp_isChallenge);
    }

	public void RemoveNoAdsBtn()
	{
		_noadsBtn.gameObject.SetActive(false);
	}

    public void OnClickNoAds()
    {
        Billing.Purchase("noads", _thirdPartyManager.OnPurchaseSuccess, _thirdPartyManager.OnPurchaseFailed);
	}

    public void OnClickSettings()
    {
        _settingsPanel.gameObject.SetActive(true);
    }
}
