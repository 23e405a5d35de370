/*
 * Scrolls the background image's material by tweening its _OffsetUvX and _OffsetUvY shader floats
 * from -1 to 1 over 20 seconds each, linearly and looping without end.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Splendor
{
    public class MainMenuBgPicController : MonoBehaviour
    {
        [SerializeField] private Image bg;
        [SerializeField] private Image mid;

        private float duration = 20f;

        private void Start()
        {
            Debug.Log("start");
            var bgMat = bg.material;
            // Both offsets are set to -1 first because DOFloat tweens from the material's current
            // value, so the tweens run from -1.
            bgMat.SetFloat("_OffsetUvY", -1);
            bgMat.SetFloat("_OffsetUvX", -1);
            Tweener xTween = bgMat.DOFloat(1, "_OffsetUvX", duration).OnComplete(() => {
                        bgMat.SetFloat("_OffsetUvX", -1);
                    }).SetEase(Ease.Linear).SetLoops(-1);
            var yTween = bgMat.DOFloat(1, "_OffsetUvY", duration).OnComplete(() => {
                bgMat.SetFloat("_OffsetUvY", -1);
            }).SetEase(Ease.Linear).SetLoops(-1);
            xTween.Play();
            yTween.Play();
            Debug.Log("end");
        }
    }
}
