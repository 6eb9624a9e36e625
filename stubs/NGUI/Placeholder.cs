// Skeleton of the NGUI stand-in (filled by the NGUI work).
using UnityEngine;
public class UIRect : MonoBehaviour { }
public class UIWidget : UIRect { }
public class UILabel : UIWidget { }
public class UISprite : UIWidget { }
public class UIFilledSprite : UISprite { }
public class UITexture : UIWidget { }
public class UIGrid : MonoBehaviour { }
public class UITable : MonoBehaviour { }
public class UIToggle : MonoBehaviour { }
public class UIInput : MonoBehaviour { }
public class UIProgressBar : UIWidget { }
public class UIButton : MonoBehaviour { public bool isEnabled; protected virtual void OnPress(bool isPressed) { } }
public class UIScrollView : MonoBehaviour { public virtual void UpdateScrollbars(bool recalculateBounds) { } }
public class UIRoot : MonoBehaviour { }
public class UIPopupList : MonoBehaviour { }
public class UIAtlas : MonoBehaviour { }
public class UITweener : MonoBehaviour { }
public class TweenScale : UITweener { }
public class TweenPosition : UITweener { }
public class EventDelegate { }
