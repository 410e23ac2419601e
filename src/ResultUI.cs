/*
 * Shows the result screen only while the shared game state is Result, and deactivates it whenever
 * any other state is published.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using UniRx;

public class ResultUI : MonoBehaviour, IInitializable
{
    [Inject]
    private GameManager _gameManager;

    public void Initialize()
    {
        _gameManager.stateSubject.Subscribe(_OnGameStateChange);
    }

    private void _OnGameStateChange(GameStates state)
    {
        if (state != GameStates.Result)
        {
            gameObject.SetActive(false);
            return;
        }
         
        gameObject.SetActive(true);
    }
}
