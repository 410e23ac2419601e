/*
 * Plays a short drop-in each time the element is enabled. The anchored position captured on the
 * first enable is the resting point. The element is placed 50 units below it and tweened up by 50
 * over 0.2 s, and any unfinished tween is killed first.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DropDownTextUI : MonoBehaviour
{
    [SerializeField]
    private RectTransform _target;

    private Vector3 _origin;

    private bool _initilized;

    private Tween _tweener;

    private void OnEnable()
    {
        if (!_initilized)
        {
            _initilized = true;
            _origin = _target.anchoredPosition;
        }

        _target.anchoredPosition = _origin + new Vector3(0f, -50f, 0f);

        if (_tweener != null && _tweener.IsActive())
        {
            _tweener.Kill();
        }

        _tweener = _target.DOBlendableLocalMoveBy(new Vector3(0f, 50f, 0f), 0.2f);
    }
}
