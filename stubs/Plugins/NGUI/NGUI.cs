// Stand-in for NGUI's widgets, buttons and event delegates: they hold their values; drawing is left out.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour {
    public Color color = Color.white;
    public int depth;
    public int width = 100;
    public int height = 100;
}

public class UILabel : UIWidget {
    public string text = "";
}

public class UITexture : UIWidget {
    public Texture mainTexture;
    public float fillAmount = 1f;
}

public class EventDelegate {
    public delegate void Callback();

    public Callback callback;

    public EventDelegate(Callback call) {
        callback = call;
    }

    public void Execute() {
        if(callback != null) callback();
    }

    public static void Set(List<EventDelegate> list, Callback callback) {
        list.Clear();
        Add(list, callback);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback) {
        EventDelegate del = new EventDelegate(callback);
        list.Add(del);
        return del;
    }

    public static void Execute(List<EventDelegate> list) {
        foreach(EventDelegate del in list.ToArray()) del.Execute();
    }
}

public class UIButton : MonoBehaviour {
    public static UIButton current;
    // Off while windows fly in or out: a press is then ignored.
    public static bool canClick = true;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public Color defaultColor = Color.white;
    public Color hover = Color.white;
    public Color pressed = Color.white;

    // A press arrives as the OnClick message to the button's object.
    void OnClick() {
        if(!canClick || !enabled) return;
        UIButton prev = current;
        current = this;
        EventDelegate.Execute(onClick);
        current = prev;
    }
}

// Prints one character after another; here the label shows its whole text at once.
public class TypewriterEffect : MonoBehaviour {
    public void ResetToBeginning() { }
}

public class UIDraggableCamera : MonoBehaviour { }

public class UIDragCamera : MonoBehaviour {
    public UIDraggableCamera draggableCamera;
}

public class UIViewport : MonoBehaviour {
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
}
