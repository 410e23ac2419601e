/*
 * Shows the in-game overlay only during Playing and, in challenge mode, runs a countdown that ends
 * the run. On entering Playing the countdown text is preset, then a coroutine refreshes it every
 * 0.1 s and publishes GameOver on the shared state stream when time runs out. Leaving Playing
 * stops that coroutine and hides the overlay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;

public class InGameUI : MonoBehaviour, IInitializable
{
    [Inject]
    private GameManager _gameManager;
    [Inject]
    private DataManager _dataManager;

    [SerializeField]
    private Text _countDownText;
    [SerializeField]
    private Text _toolTipText;

    private GameStates _gameState;
    private Coroutine _countDownCoroutine;

    public void Initialize()
    {
        _gameManager.stateSubject.Subscribe(_OnGameStateChange);
    }

    private void _OnGameStateChange(GameStates gameState)
    {
        _gameState = gameState;

        if (gameState != GameStates.Playing)
        {
            if (_countDownCoroutine != null)
            {
                StopCoroutine(_countDownCoroutine);
            }

            gameObject.SetActive(false);

            return;
        }
		_countDownText.text = string.Format("{0:F0}", _dataManager.ChallengeCountDown);
		
        gameObject.SetActive(true);

        if (_gameManager.IsChallenging)
        {
            _countDownText.gameObject.SetActive(true);

            // Any earlier countdown is stopped first, so re-entering Playing never leaves two
            // coroutines writing the same text.
            if (_countDownCoroutine != null)
            {
                StopCoroutine(_countDownCoroutine);
            }

            _countDownCoroutine = StartCoroutine(_CountDownCoroutine(_dataManager.ChallengeCountDown));

            return;
        }

        _countDownText.gameObject.SetActive(false);
    }

    private IEnumerator _CountDownCoroutine(float remainedTime)
    {
        
		float interval = 0.1f;
		var wait = new WaitForSeconds(interval);

        // Time drops by the fixed 0.1 s step, not by real elapsed time. For example, 30 shows
        // "30", then "29" after one tick, and the loop ends after about 300 ticks.
        while (remainedTime > 0.0f)
        {
            _countDownText.text = string.Format("{0:F0}", Mathf.FloorToInt(remainedTime));

            yield return wait;
            
            remainedTime -= interval;
        }

        _gameManager.stateSubject.OnNext(GameStates.GameOver);
    }
}
