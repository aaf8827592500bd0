/*
 * Twinkling star sprite, hidden at start and shown at a dim idle alpha by Show, which starts a
 * repeating timer. Each expiry runs a scale-and-fade flicker and re-arms the timer with a new
 * random interval of 2 to 4 seconds. Hide undoes all of this, and OnDestroy calls it too.
 */
using DG.Tweening;
using UnityEngine;

public class Star : MonoBehaviour
{
    private Timer timer;
    private Vector2 interval = new Vector2(2, 4);

    private SpriteRenderer sp;

    public float idleStarAlpha = 0.5f;
    public float flickerDuration = 0.5f;
    
    Sequence _sequence;

    public bool IsShowing { get; private set; }

    // Use this for initialization
    void Start()
    {
        sp = GetComponent<SpriteRenderer>();
        // A zero-length DOFade sets the alpha at once.
        sp.DOFade(0, 0);
    }

    public void Show()
    {
        sp.DOFade(idleStarAlpha, 0);
        timer = TimerManager.NewTimer(Random.Range(interval.x, interval.y), true);
        timer.Elapsed += flicker;

        IsShowing = true;
    }

    public void Hide()
    {
        IsShowing = false;
        if (timer != null)
        {
            timer.Elapsed -= flicker;
            timer.Stop();
            timer = null;
        }

        if (_sequence != null)
        {
            _sequence.Kill();
        }
        sp.DOFade(0, 0);
    }

    private void OnDestroy()
    {
        Hide();
    }

    void flicker()
    {
        _sequence = DOTween.Sequence();
        _sequence.Append(transform.DOScale(1.5f, flickerDuration * 0.5f));
        _sequence.Append(transform.DOScale(1f, flickerDuration * 0.5f));

        _sequence.Insert(0, sp.DOFade(1, flickerDuration * 0.5f));
        // This fade starts at an absolute 0.5 s, not scaled by flickerDuration; with the default
        // of 0.5, the scale pulse has already ended by then.
        _sequence.Insert(0.5f, sp.DOFade(0.5f, flickerDuration * 0.5f));

        // Restart zeroes the count, so the next flicker waits a fresh random interval.
        timer.Interval = Random.Range(interval.x, interval.y);
        timer.Restart();
    }

    private void Update()
    {
    }
}
