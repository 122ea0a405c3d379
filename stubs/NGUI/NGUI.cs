// Stand-in for the NGUI user-interface library: the widgets the client looks up, holding the
// values it sets and reads. Nothing is drawn. NGUI's UICamera sends OnClick to the object
// under the pointer; here a host or test sends it with GameObject.SendMessage.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}

public class UIPanel : MonoBehaviour
{
}

public class UICamera : MonoBehaviour
{
}

public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;
}

public class UIInput : MonoBehaviour
{
    public string value = string.Empty;
}

public class UILabel : MonoBehaviour
{
    public string text = string.Empty;
}

public class UISlider : MonoBehaviour
{
    public float value;
}

public class UISprite : MonoBehaviour
{
    public float fillAmount = 1f;
}

public class UIToggle : MonoBehaviour
{
    public bool value;
}

public class UIGrid : MonoBehaviour
{
}

public class UITweener : MonoBehaviour
{
}

public class TweenPosition : UITweener
{
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public BoolDelegate onPress;

    void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    /// <summary>
    /// Returns the object's listener, adding one the first time.
    /// </summary>
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }
}
