/*
 * Keeps the game-over screen in step with GameManager's state stream: it is active only while the
 * state is GameOver and is deactivated on every other state.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using UniRx;

public class GameOverUI : MonoBehaviour, IInitializable
{
    [Inject]
    private GameManager _gameManager;

    public void Initialize()
    {
        _gameManager.stateSubject.Subscribe(_OnGameStateChange);
    }

    private void _OnGameStateChange(GameStates state)
    {
        if (state != GameStates.GameOver)
        {
            gameObject.SetActive(false);
            return;
        }
         
        gameObject.SetActive(true);
    }
}
