/*
 * Runs a star-rating prompt. Choosing a rating lights the stars up to that rating and starts an
 * animation. For ratings below 4, the star line slides up and a comment form fades in. For ratings
 * of 4 and above, the code waits out the animation time and then runs the SendExternal delegates.
 * Start sets the initial layout and localised texts, UpdateStars begins the animation, and Update
 * drives it every frame on unscaled time.
 */
using UnityEngine;
using System.Collections.Generic;

public class RateMeWindowHierarchy : MonoBehaviour {
    public UILabel RatePrompt;
    public UILabel RateBonus;
    public UISprite[] Sprites;
    public UIWidget PromptGroup;

    /// <summary>
    /// One flag per star sprite: true fades the sprite in, false fades it out.
    /// </summary>
    private bool[] targetAlpha_;

    /// <summary>
    /// The fraction of the remaining distance each Lerp covers per frame. For example, an alpha
    /// heading from 0 to 1 becomes 0.1, then 0.19.
    /// </summary>
    public float ColorCoef = 0.1f;

    /// <summary>
    /// When both curves have finished, taken from the later of their last keys. With the default
    /// curves this is 0.6 seconds.
    /// </summary>
    private float endTime_;
    private bool animate_ = true;
    private bool translate_ = false;

    public string rate_text { get { return MessageInput.value; } }

    public UIWidget StarLine;
    [Space(10)]
    public float StartHeight = 60f;
    public float EndHeight = 125f;
    [Space(10)]
    public AnimationCurve fadeInCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.6f, 1f));
    public AnimationCurve slideUpCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.6f, 1f));
    private float startTranslation_;

    public UIWidget MessageForm;
    public UILabel MessagePrompt;
    public UILabel MessageHolder;
    public UILabel SubmitLabel;
    public UILabel RefuseLabel;
    [Space(10)]
    public UIInput MessageInput;
    public UIButton ButtonSend;
    public UIButton ButtonRefuse;
    public UIButton[] Stars;

    public List<EventDelegate> SendExternal;
    private int rate;

    public void ActionUpdateButtonEnable()
    {
        bool val = true;
        // val is always true, so the send button is enabled exactly when the comment text is
        // non-empty.
        ButtonSend.isEnabled = (val) ? !string.IsNullOrEmpty(rate_text) : true;
    }

    private void Localize()
    {
        RatePrompt.text = Localisations.Get("UI_RateWindow_RatePrompt");
        MessagePrompt.text = Localisations.Get("UI_RateWindow_CommentPrompt");
        MessageHolder.text = Localisations.Get("UI_RateWindow_CommentHolder");
        SubmitLabel.text = Localisations.Get("UI_RateWindow_Submit");
        RefuseLabel.text = Localisations.Get("UI_RateWindow_Refuse");
        RateBonus.text = Localisations.Get("UI_RateWindow_Bonus");
    }

    void Start()
    {
        endTime_ = Mathf.Max(fadeInCurve.keys[fadeInCurve.keys.Length - 1].time, slideUpCurve.keys[slideUpCurve.keys.Length - 1].time);
        targetAlpha_ = new bool[Sprites.Length];
        for (int i = 0; i < targetAlpha_.Length; ++i)
        {
            targetAlpha_[i] = false;
        }
        ButtonSend.isEnabled = false;
        // The star line starts at StartHeight and the comment form stays hidden until a rating is
        // chosen.
        StarLine.transform.localPosition = new Vector3(0f, StartHeight, 0f);
        MessageForm.alpha = 0f;
        Localize();
        }

    void Update()
    {
        if (animate_)
        {
            if (translate_)
            {
                // Seconds since UpdateStars, measured on unscaled time so the animation still runs
                // while the time scale is zero.
                float dt = Time.unscaledTime - startTranslation_;
                if (rate < 4)
                {
                    PromptGroup.alpha = Mathf.Lerp(PromptGroup.alpha, 0f, ColorCoef);
                    // Height is StartHeight plus the curve value times (EndHeight minus
                    // StartHeight). With the defaults, a value of 0 gives 60 and a value of 1
                    // gives 125.
                    StarLine.transform.localPosition = new Vector3(0f, slideUpCurve.Evaluate(dt) * (EndHeight - StartHeight) + StartHeight);
                    MessageForm.alpha = fadeInCurve.Evaluate(dt);
                    // After the curves end, the final values are set exactly and the comment input
                    // is focused.
                    if (dt > endTime_)
                    {
                        animate_ = false;
                        MessageInput.isSelected = true;
                        StarLine.transform.localPosition = new Vector3(0f, EndHeight);
                        PromptGroup.alpha = 0f;
                    }
                }
                else
                {
                    // For high ratings nothing slides. After endTime_, SendExternal runs once,
                    // because animate_ is cleared at the same time.
                    if (dt > endTime_)
                    {
                        animate_ = false;
                        PromptGroup.alpha = 0f;
                        EventDelegate.Execute(SendExternal);
                    }
                }
            }
            Color color;
            UISprite sprite;
            // Star fading runs only while animate_ is set, so the stars keep whatever alpha they
            // have reached when the animation ends.
            for (int i = 0; i < Sprites.Length; ++i)
            {
                sprite = Sprites[i];
                color = sprite.color;
                color.a = Mathf.Lerp(color.a, (targetAlpha_[i]) ? 1f : 0f, ColorCoef);
                sprite.color = color;
            }
        }
    }

    public void UpdateStars(int val)
    {
        rate = val;
        for (int i = 0; i < targetAlpha_.Length; ++i)
        {
            // Every star index up to and including val is lit, so val 2 turns on sprites 0, 1 and
            // 2.
            targetAlpha_[i] = val >= i;
        }
        // Resetting the start time restarts the slide and fade timing from zero.
        startTranslation_ = Time.unscaledTime;
        translate_ = true;
        
    }

}
