/*
 * Makes a UI text pulse for as long as it is enabled. Each enable restores the colour captured on
 * the first enable, then loops a DOTween sequence that fades alpha to 0.6 over 0.9 s and tweens
 * back to the original colour over 0.9 s, a 1.8 s cycle.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BlinkTextUI : MonoBehaviour
{
    [SerializeField]
    private Text _target;

    private Sequence _sequence;

    private Color _originColor;

    private bool _initilized;

    private void OnEnable()
    {
        if (!_initilized)
        {
            _initilized = true;
            _originColor = _target.color;
        }

        // Resetting the colour before restarting keeps a blink cut off mid-fade from leaving the
        // text dim.
        _target.color = _originColor;

        if (_sequence != null && _sequence.IsActive())
        {
            _sequence.Kill();
        }
 
        _sequence = DOTween.Sequence();
        _sequence.Append(_target.DOFade(0.6f, 0.9f)).Append(_target.DOColor(_originColor, 0.9f)).SetLoops(-1);
    }

    private void OnDisable()
    {
        // The endless blink stops while the text is hidden or destroyed; OnEnable starts it again.
        _sequence.Kill();
    }
}
