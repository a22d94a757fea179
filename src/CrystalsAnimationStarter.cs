/*
 * Starts endless DOTween animations on nested orbit and crystal transforms, then removes itself.
 * Each gets a looping Y-axis spin, and crystals also bob between fixed local heights. All
 * durations are divided by TimeScale, so raising it speeds everything up.
 */
using DG.Tweening;
using UnityEngine;

public class CrystalsAnimationStarter : MonoBehaviour
{
    public Transform MainOrbit;
    public Transform MainCrystalls;
    public Transform CrystallOrbit1;
    public Transform Crystall1;
    public Transform CrystallOrbit2;
    public Transform Crystall2;
    public Transform CrystallOrbit3;
    public Transform Crystall3;
    public Transform CrystallOrbit4;
    public Transform Crystall4;

    private Sequence crystallSequence;

    /// <summary>
    /// Divisor for every duration; with the default 50, a value of 300 becomes a 6-second turn.
    /// </summary>
    public float TimeScale = 50;

    private float coef = 1;

    void Start()
    {
        coef = 1 / TimeScale;

        MakeRotation360(MainOrbit, 300 * coef, 1);

        MakeRotation360(MainCrystalls, 310 * coef, -1);
        // Bob timing is passed unscaled because MakeVerticalYoYo applies coef itself.
        MakeVerticalYoYo(MainCrystalls, 80, -0.1f, 0.1f);


        MakeRotation360(CrystallOrbit1, 90 * coef, -1);
        MakeVerticalYoYo(Crystall1, 70, -0.1f, 0.2f);
        MakeRotation360(Crystall1, 65 * coef);

        MakeRotation360(CrystallOrbit2, 65 * coef);
        MakeVerticalYoYo(Crystall2, 50, 1.25f, 1.6f);
        MakeRotation360(Crystall2, 50 * coef, -1);

        MakeRotation360(CrystallOrbit3, 50 * coef);
        MakeVerticalYoYo(Crystall3, 40, -1.7f, -1.4f);

        MakeRotation360(CrystallOrbit4, 40 * coef);
        MakeVerticalYoYo(Crystall4, 65, -0.5f, 1.8f);
        MakeRotation360(Crystall4, 25 * coef, -1);

        // Only this component is removed; the tweens are held by DOTween and keep running.
        Destroy(this);
    }

    void MakeRotation360(Transform transform, float time, int direction = 1)
    {
        transform.localRotation = Quaternion.identity;
        var crystallSequence = DOTween.Sequence();
        // Two chained half-turns are used because one tween to 360 degrees would target the
        // starting orientation; direction -1 reverses the spin.
        crystallSequence.Insert(0, DOTween.To(() => transform.localRotation, p => { transform.localRotation = p; }, new Vector3(0, 180 * direction, 0), time * 0.5f).SetEase(Ease.Linear));
        crystallSequence.Insert(time * 0.5f, DOTween.To(() => transform.localRotation, p => { transform.localRotation = p; }, new Vector3(0, 360 * direction, 0), time * 0.5f).SetEase(Ease.Linear));
        crystallSequence.SetLoops(-1);
    }

    void MakeVerticalYoYo(Transform transform, float time, float minY, float maxY)
    {
        var startPosition = transform.localPosition;
        var endPosition = transform.localPosition;
        startPosition.y = maxY;
        endPosition.y = minY;
        // Starts at minY and loops to maxY and back, keeping X and Z; at default scale Crystall2
        // moves from 1.25 to 1.6 in one second.
        transform.localPosition = endPosition;
        DOTween.To(() => transform.localPosition, p => { transform.localPosition = p; }, startPosition, time * coef).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
    }
}
