using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Turns a touch into swipes: one stroke gives at most
/// one swipe, as soon as it has moved minSwipeDistance within maxSwipeTime of its start. The
/// longer axis of the move picks the direction.
/// </summary>
public class TouchGesture
{
	[Serializable]
	public class GestureSettings
	{
		/// <summary>
		/// Share of the screen's shorter side a stroke must cover, so it is the same on any screen.
		/// </summary>
		public float minSwipeDistance = 0.08f;
		/// <summary>
		/// Seconds of real time; a slower stroke is a drag, not a swipe.
		/// </summary>
		public float maxSwipeTime = 0.5f;
	}

	GestureSettings settings;
	bool open;
	int fingerId;
	Vector2 startPosition;
	float startTime;

	public TouchGesture(GestureSettings gestureSettings)
	{
		settings = gestureSettings;
	}

	/// <summary>
	/// Runs as a coroutine for as long as its owner lives, reading the input once a frame.
	/// </summary>
	public IEnumerator CheckSwipes(Action onLeft, Action onRight, Action onUp, Action onDown)
	{
		while(true)
		{
			if(Input.touchCount > 0)
			{
				for(int i = 0; i < Input.touchCount; i++)
				{
					Touch t = Input.GetTouch(i);
					if(t.phase == TouchPhase.Began && !open)
					{
						Begin(t.position);
						fingerId = t.fingerId;
					}
					else if(t.fingerId == fingerId && open)
					{
						if(t.phase == TouchPhase.Canceled)
							open = false;
						else
							Check(t.position, onLeft, onRight, onUp, onDown);

						if(t.phase == TouchPhase.Ended)
							open = false;
					}
				}
			}
			yield return null;
		}
	}

	void Begin(Vector2 position)
	{
		open = true;
		startPosition = position;
		startTime = Time.unscaledTime;
	}

	void Check(Vector2 position, Action onLeft, Action onRight, Action onUp, Action onDown)
	{
		if(Time.unscaledTime - startTime > settings.maxSwipeTime)
		{
			open = false;
			return;
		}

		Vector2 delta = position - startPosition;
		if(delta.magnitude < settings.minSwipeDistance * Mathf.Min(Screen.width, Screen.height))
			return;

		open = false;
		if(Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
		{
			if(delta.x > 0)
				onRight();
			else
				onLeft();
		}
		else
		{
			if(delta.y > 0)
				onUp();
			else
				onDown();
		}
	}
}
