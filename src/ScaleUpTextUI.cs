/*
 * Pops a text each time it is enabled. The scale captured on the first enable is restored, then
 * 0.3 is added on every axis over 0.2 s, so a scale of 1 grows to 1.3. Any unfinished tween is
 * killed first.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScaleUpTextUI : MonoBehaviour
{
    [SerializeField]
    private Text _target;

    private Vector3 _originScale;

    private bool _initilized;

    private Tween _scaleTween;

    private void OnEnable()
    {
        if (!_initilized)
        {
            _initilized = true;
            _originScale = _target.transform.localScale;
        }

        _target.transform.localScale = _originScale;

        if (_scaleTween != null && _scaleTween.IsActive())
        {
            _scaleTween.Kill();
        }

        _scaleTween = _target.transform.DOBlendableScaleBy(new Vector3(0.3f, 0.3f, 0.3f), 0.2f);
    }
}
