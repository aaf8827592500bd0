/*
 * On a mouse click, flings the child Fish one after another along a curved path. Each fish
 * launches from above this object and is parked below it when its flight ends. Start fixes both
 * points and initialises the fish. ThrowFs detaches and hooks every fish, then starts one throwF
 * coroutine per fish, spaced by interval; throwF animates a single flight and resets that fish.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ThrowFishes : MonoBehaviour
{
	public Fish.FishType FishType;

	private Vector3 _throwPosition;
	private Vector3 _finishPosition;
	
	private Fish[] _fishes;

	public AnimationCurve fishThrowTrace;

	public float interval = 0.3f;

	private bool throwing;

	private float xDistance = 5f;
	
	// Use this for initialization
	void Start()
	{
		// Both points sit 4 units below and above the position at Start, so moving this object
		// later does not shift them.
		_finishPosition = new Vector3(transform.position.x, transform.position.y - 4, transform.position.z);
		_throwPosition = new Vector3(transform.position.x, transform.position.y + 4, transform.position.z);
		
		_fishes = GetComponentsInChildren<Fish>();
		
		// Written into FishType before every fish is initialised with it.
		FishType.speed = 3;
		FishType.speedVariation = 2;
		foreach (Fish fish in _fishes)
		{
			fish.initFish(FishType, false);
		}
	}

	IEnumerator ThrowFs(float interval)
	{
		throwing = true;
		yield return new WaitForSeconds(0.5f);

		foreach (Fish fish in _fishes)
		{
			fish.Hook();
			fish.transform.SetParent(null);
			fish.transform.position = transform.position;
		}

		// Fish launch one every interval seconds. throwing clears when the last flight ends.
		for (int index = 0; index < _fishes.Length; index++)
		{
			Fish fish = _fishes[index];
			fish.transform.position = _throwPosition;
			StartCoroutine(throwF(fish, index));
			yield return new WaitForSeconds(interval);
		}
	}

	IEnumerator throwF(Fish fish, int index)
	{
		yield return new WaitForEndOfFrame();
		
		Tweener scaler = fish.transform.DOScale(Vector2.one * 0.5f, 1);
		// Spins without end until it is killed when the flight finishes.
		Tweener rotater = fish.transform.DORotate(new Vector3(0, 0, 1) * 360, 2, RotateMode.FastBeyond360).SetLoops(-1);
		
		Vector2 start = fish.transform.position;
		SpriteRenderer sp = fish.GetComponent<SpriteRenderer>();

		// Each frame moves the fish left by xDistance * deltaTime, 5 units a second, so a flight
		// takes about one second. Height is start.y plus the curve sampled at the fraction
		// covered, from 0 to 1.
		while (Mathf.Abs(fish.transform.position.x - start.x) < xDistance)
		{
			Debug.Log("fish " + index + " is running.current x position: " + fish.transform.position + " start x: " + start.x);
			fish.transform.position = new Vector2(fish.transform.position.x - xDistance / 1 * Time.deltaTime, start.y + fishThrowTrace.Evaluate(Mathf.Abs(fish.transform.position.x - start.x) / xDistance));

			if (Mathf.Abs(fish.transform.position.x - start.x) > xDistance / 2)
			{
				// Past halfway, the fish draws at sorting order 7.
				sp.sortingOrder = 7;
			}
			yield return new WaitForEndOfFrame();
		}

		Debug.Log("fish " + index + " finished\n" + "fish x delta:" + Mathf.Abs(fish.transform.position.x - start.x));
		scaler.Kill();
		rotater.Kill();
		fish.transform.position = _finishPosition;
		fish.resetFish();
		if (index == _fishes.Length - 1) throwing = false;
	}

	// Update is called once per frame
	void Update()
	{
		// A click starts a throw only when none is under way.
		if (Input.GetMouseButtonDown(0))
		{
			if (!throwing)
			{
				StartCoroutine(ThrowFs(interval));
			}
		}
	}
}
