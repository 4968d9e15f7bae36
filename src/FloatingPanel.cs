using DG.Tweening;
using UnityEngine;

public class FloatingPanel : MonoBehaviour
{
    public event System.Action OnShow = delegate { };
    public event System.Action OnShowed = delegate { };
    public event System.Action OnHide = delegate { };
    public event System.Action OnHided = delegate { };

    [SerializeField] private float offsetY = default;
    [SerializeField] private bool minimizeOnStart = true;

    private Vector3 lastOffset;
    private Transform lastTarget;
    private Sequence sequence;

    private void Start()
    {
        if (minimizeOnStart)
        {
            transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// The camera's current target and offset are saved here and restored in Hide; a second Show
    /// without a Hide keeps the values saved by the first.
    /// </summary>
    public void Show()
    {
        OnShow();

        gameObject.SetActive(true);
        sequence?.Kill();
        sequence = DOTween.Sequence()
            .Append(transform.DOScale(Vector3.one, .15f))
            .AppendCallback(() => { OnShowed(); });

        if (CameraFollow.sceneInstance.target != transform)
        {
            lastTarget = CameraFollow.sceneInstance.target;
            lastOffset = CameraFollow.sceneInstance.offset;
        }
        CameraFollow.sceneInstance.SetTarget(transform);
        CameraFollow.sceneInstance.offset.y = offsetY;
    }

    /// <summary>
    /// The camera is restored immediately, while deactivation waits for the 0.15 s shrink to
    /// finish, unless a Show comes first.
    /// </summary>
    public void Hide()
    {
        OnHide();

        sequence?.Kill();
        sequence = DOTween.Sequence()
            .Append(transform.DOScale(Vector3.zero, .15f))
            .AppendCallback(() =>
            {
                OnHided();
                gameObject.SetActive(false);
            });

        CameraFollow.sceneInstance.offset = lastOffset;
        CameraFollow.sceneInstance.SetTarget(lastTarget);
    }
}
