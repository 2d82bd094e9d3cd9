/*
 * Animates a glow Image. ShowGlow fades it in from alpha 0 at the start scale, Glow pulses its
 * scale between the start and end scales in yoyo loops, and HideGlow fades it out and then
 * deactivates the object. GlowAnimation chains these into one sequence and adds the hide step only
 * when a finite loop count is given.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Glower : MonoBehaviour
{
    [SerializeField] private Image _glowImage;
    [SerializeField] private Vector3 _startScale;
    [SerializeField] private Vector3 _endScale;

    private const float ANIMATION_DURATION = 0.25f;

    public void SetStartScale(Vector3 scale)
    {
        _startScale = scale;
    }

    public void SetEndScale(Vector3 scale)
    {
        _endScale = scale;
    }

    public Tween ShowGlow()
    {
        KillTweens();

        // Keeps the colour channels and zeroes only alpha, so the fade-in always starts from
        // invisible.
        _glowImage.color = new Color(_glowImage.color.r, _glowImage.color.g, _glowImage.color.b, 0);

        _glowImage.transform.localScale = _startScale;
        gameObject.SetActive(true);

        return _glowImage.DOFade(1, ANIMATION_DURATION).SetEase(Ease.Linear);
    }

    public Tween Glow(int loops = -1)
    {
        _glowImage.transform.localScale = _startScale;
        gameObject.SetActive(true);

        return _glowImage.transform.DOScale(_endScale, 0.5f).SetLoops(loops, LoopType.Yoyo).SetEase(Ease.Linear);
    }

    public Tween HideGlow()
    {
        KillTweens();

        return _glowImage.DOFade(0, ANIMATION_DURATION).OnComplete(() => gameObject.SetActive(false)).SetEase(Ease.Linear);
    }

    public Sequence GlowAnimation(int loops = -1)
    {
        var sequence = DOTween.Sequence();

        sequence.Append(ShowGlow());
        // The default of -1 becomes int.MaxValue loops, so the pulse keeps running and no hide
        // step follows.
        sequence.Append(Glow(loops == -1 ? int.MaxValue : loops));

        if (loops > -1)
        {
            sequence.Append(HideGlow());
        }

        return sequence;
    }

    public void OnDestroy()
    {
        KillTweens();
    }

    public void KillTweens()
    {
        _glowImage.DOKill();
        _glowImage.transform.DOKill();
    }
}
