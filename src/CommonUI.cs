/*
 * Drives the shared header UI from the game state stream. It hides itself while the game is
 * loading and, in the lobby, shows the stage or challenge counter and a tooltip at certain stages.
 * The state is cached on each change so the drawing helpers can skip every state except Lobby. A
 * tooltip appears by tweening the box width from 0 to 500, and a tap snaps the width back to 0.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;

public class CommonUI : MonoBehaviour, IInitializable
{
    [Inject]
    private GameManager _gameManager;
    [Inject]
    private DataManager _dataManager;

    [SerializeField]
    private Text _progressText;
    [SerializeField]
    private RectTransform _tooltipBox;

    private GameStates _gameState;

    private Tween _tooltipTween;

    private string [] _tooltips = new []
    {
        "Tap & Hold to Rewind",
        "Change Sensitivity in Settings",
        "I Hope Nobody Suffers from Dementia"
    };

    public void Initialize()
    {
        _gameManager.stateSubject.Subscribe(_OnGameStateChange);
    }

    private void _OnGameStateChange(GameStates state)
    {
        _gameState = state;

        if (state == GameStates.GameLoading)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
		
		_DrawProgress();
		
		_DrawToolTips();
    }

    private void _DrawProgress()
    {
        if (_gameState != GameStates.Lobby)
        {
            return;
        }

        // Challenge mode takes precedence and returns before the stage text is written.
        if (_dataManager.IsChallenging)
        {
            _progressText.text = string.Format("CHELLENGE {0}", _dataManager.ChallengeCount);
			
			return;
        }

        _progressText.text = string.Format("STAGE  {0}", _dataManager.CurrentStage);
    }
	
	private void _DrawToolTips()
    {
        if (_gameState != GameStates.Lobby)
        {
            return;
        }
		
		bool isActive = false;
		string toolTip = "";
		
		// Only stages 6, 11 and 45 show a tip, each mapped to one entry of _tooltips, so stage 11
		// shows the second. Any other stage leaves the box as it was.
		switch(_gameManager.CurrentStage)
		{
			case 6:
			    isActive = true;
			    toolTip = _tooltips[0];
			    break;
			case 11:
			    isActive = true;
			    toolTip = _tooltips[1];
			    break;
			case 45:
			    isActive = true;
			    toolTip = _tooltips[2];
			    break;
		}
		
		if (isActive)
		{
			_tooltipBox.sizeDelta = new Vector2(0, 150);
			_tooltipBox.GetComponentInChildren<Text>().text = toolTip;
			
			_tooltipTween = _tooltipBox.DOSizeDelta(new Vector2(500f, 150f), 0.5f);
		}
    }

    public void OnClickToolTip()
    {
        // Collapsing back to zero width dismisses the box; a widening still running is stopped.
        _tooltipTween?.Kill();
        _tooltipBox.sizeDelta = new Vector2(0, 150);
    }

}
