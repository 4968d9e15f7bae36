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

    private void Start()
    {
        if (minimizeOnStart)
        {
            transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// The camera's current target and offset are saved here and restored in Hide, so two Show
    /// calls without a Hide overwrite the saved values with the panel's own.
    /// </summary>
    public void Show()
    {
        OnShow();

        gameObject.SetActive(true);
        DOTween.Sequence()
            .Append(transform.DOScale(Vector3.one, .15f))
            .AppendCallback(() => { OnShowed(); });

        lastTarget = CameraFollow.sceneInstance.target;
        CameraFollow.sceneInstance.SetTarget(transform);

        lastOffset = CameraFollow.sceneInstance.offset;
        CameraFollow.sceneInstance.offset.y = offsetY;
    }

    /// <summary>
    /// The camera is restored immediately, while deactivation waits for the 0.15 s shrink to
    /// finish.
    /// </summary>
    public void Hide()
    {
        OnHide();

        DOTween.Sequence()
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
