/*
 * Plays a looping DOTween demo on target: it moves up while rotating, then squashes vertically,
 * with a sideways drift across the whole run.
 */
using DG.Tweening;
using UnityEngine;

public class Sequences : MonoBehaviour
{
    public Transform target;
    
	// Use this for initialization
	void Start () {
		DG.Tweening.Sequence sequence = DOTween.Sequence();

		sequence.Append(target.DOMoveY(2, 1));
		sequence.Join(target.DORotate(new Vector3(0,135,0), 1));
		sequence.Append(target.DOScaleY(0.2f, 1));
		// Duration() is 2 at this point, so the relative 4-unit X move inserted at 0 covers both
		// steps.
		sequence.Insert(0, target.DOMoveX(4, sequence.Duration()).SetRelative());
		
		// Four yoyo loops run forward, back, forward, back.
		sequence.SetLoops(4, LoopType.Yoyo);
    }
}
