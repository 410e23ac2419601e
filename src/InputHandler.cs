using UnityEngine;
using Zenject;

/// <summary>
/// Turns touches into play: a press in the lobby starts play and a press on the result or game over
/// screen returns to the lobby. While playing, a drag moves the trail and holding still rewinds it.
/// </summary>
public class InputHandler : MonoBehaviour
{
    #region Inject
    [Inject]
    private GameManager _gameManager;
    [Inject]
    private DataManager _dataManager;
    [Inject]
    private ThirdPartyManager _thirdPartyManager;
    [Inject]
    private PlayerSettings _playerSettings;
    #endregion Inject

    #region Variables
    // Screen distance of one move at move sensitivity 1.
    [SerializeField]
    private float _moveDistance = 100f;

    private Vector3 _origin;
    private float _holdTime;
    private float _nextRewindTime;
    #endregion Variables

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _OnPress();
            return;
        }

        if (Input.GetMouseButton(0) && _gameManager.GameState == GameStates.Playing)
            _OnDrag();
    }

    #region Methods
    private void _OnPress()
    {
        _ResetHold();

        switch (_gameManager.GameState)
        {
            case GameStates.Lobby:
                _gameManager.stateSubject.OnNext(GameStates.Playing);
                break;
            case GameStates.Result:
            case GameStates.GameOver:
                if (_dataManager.CurrentStage >= _dataManager.InterstitialStartStage)
                    _thirdPartyManager.TryShowInterstial();
                _gameManager.stateSubject.OnNext(GameStates.Lobby);
                break;
        }
    }

    /// <summary>
    /// A drag longer than the move distance over the move sensitivity is one move along its main
    /// axis, screen right +x and up +y. Holding still rewinds after RewindTime, then every
    /// rewind sensitivity seconds.
    /// </summary>
    private void _OnDrag()
    {
        Vector3 drag = Input.mousePosition - _origin;

        if (drag.magnitude > _moveDistance / _thirdPartyManager.moveSensitivity.Value)
        {
            Vector3 dir = Mathf.Abs(drag.x) > Mathf.Abs(drag.y)
                ? new Vector3(Mathf.Sign(drag.x), 0f, 0f)
                : new Vector3(0f, Mathf.Sign(drag.y), 0f);

            if (_gameManager.TryMoveDirect(dir))
                _gameManager.OnSuccessMove();

            _ResetHold();
            return;
        }

        _holdTime += Time.deltaTime;

        if (_holdTime >= _nextRewindTime)
        {
            _gameManager.TryRollBack();
            _nextRewindTime = _holdTime + _thirdPartyManager.rewindSensitivity.Value;
        }
    }

    private void _ResetHold()
    {
        _origin = Input.mousePosition;
        _holdTime = 0f;
        _nextRewindTime = _playerSettings.RewindTime;
    }
    #endregion Methods
}
