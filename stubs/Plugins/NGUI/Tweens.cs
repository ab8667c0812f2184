// Stand-in for NGUI's tweens: from/to over duration in unscaled time, onFinished when a play ends.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float factor;
    int direction = 1;
    bool playing;

    public void PlayForward() { Play(true); }

    public void PlayReverse() { Play(false); }

    public void Play(bool forward = true) {
        direction = forward ? 1 : -1;
        playing = true;
        enabled = true;
    }

    public void ResetToBeginning() {
        factor = direction > 0 ? 0f : 1f;
        Sample(factor);
    }

    void Update() {
        if(!playing) return;
        float end = direction > 0 ? 1f : 0f;
        // Time here always runs unscaled and linear, and a play stops after one pass. NGUI's
        // tweener can also use scaled time, a delay, an easing curve and loop or ping-pong styles.
        factor = duration > 0f ? Mathf.Clamp01(factor + direction * Time.unscaledDeltaTime / duration) : end;
        Sample(factor);
        if(factor == end) {
            playing = false;
            EventDelegate.Execute(onFinished);
        }
    }

    protected abstract void Sample(float f);
}

// Fades the widget on its object.
public class TweenAlpha : UITweener {
    public float from = 1f;
    public float to = 1f;
    float alpha = 1f;

    public float value {
        get {
            UIWidget w = GetComponent<UIWidget>();
            return w != null ? w.color.a : alpha;
        }
        set {
            alpha = value;
            UIWidget w = GetComponent<UIWidget>();
            if(w != null) {
                Color c = w.color;
                c.a = value;
                w.color = c;
            }
        }
    }

    protected override void Sample(float f) { value = Mathf.Lerp(from, to, f); }
}

public class TweenScale : UITweener {
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void Sample(float f) { value = Vector3.Lerp(from, to, f); }
}
