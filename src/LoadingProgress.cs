/*
 * Spins the progress image forever. Each loop turns it by -360 degrees about z in one second at a
 * constant speed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LoadingProgress : MonoBehaviour
{
    [SerializeField]
    private Image _progressFill;

    private void Start()
    {
        var euler = _progressFill.transform.rotation.eulerAngles;
        _progressFill.transform.DOLocalRotate(new Vector3(euler.x, euler.y, euler.z - 360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
    }
    
}
