// Stand-ins for NGUI's UITweener and TweenAlpha: while enabled, a tweener moves its factor from 0
// to 1 over `duration` seconds of frames (after `delay`), sampling the tweened value each frame,
// and disables itself at the end. TweenAlpha tweens the alpha of the UIRect on its object.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float delay = 0f;
	public float duration = 1f;

	float factor_;
	float direction_ = 1f;
	bool started_;
	float delayLeft_;

	/// <summary>Goes back to the start of the current direction and samples it.</summary>
	public void ResetToBeginning()
	{
		started_ = false;
		factor_ = direction_ < 0f ? 1f : 0f;
		Sample(factor_, false);
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void Play(bool forward)
	{
		direction_ = forward ? 1f : -1f;
		enabled = true;
	}

	void Update()
	{
		float delta = Time.deltaTime;
		if (!started_)
		{
			started_ = true;
			delayLeft_ = delay;
		}
		if (delayLeft_ > 0f)
		{
			delayLeft_ -= delta;
			if (delayLeft_ > 0f)
				return;
			delta = -delayLeft_;
		}
		float step = duration > 0f ? delta / duration : 1000f;
		factor_ += direction_ * step;
		bool finished = factor_ >= 1f || factor_ <= 0f;
		factor_ = Mathf.Clamp01(factor_);
		Sample(factor_, finished);
		if (finished)
		{
			started_ = false;
			enabled = false;
		}
	}

	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get
		{
			UIRect rect = GetComponent<UIRect>();
			return rect != null ? rect.alpha : 1f;
		}
		set
		{
			UIRect rect = GetComponent<UIRect>();
			if (rect != null)
				rect.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}
