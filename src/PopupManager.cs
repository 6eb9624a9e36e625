using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// This is the handler of all new Popups
/// </summary>
public class PopupManager : MonoBehaviour
{
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public static PopupManager Instance;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ButtonPrefab;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject CurrencyPrefab;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public int Depth;

	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public List<Popup> PopupPrefabs;
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
	public GameObject ScreenDarkener;

	private EventDelegate eventPopupClose;
	private EventDelegate eventPopupOpen;

	private Vector2 regularPosition;
	private Vector2 screenResolution;
	private bool closeAfterEveryClick = true;

	public List<Popup> ActivePopups { get; set; }

	private UIRoot UiRoot
	{
		get
		{
			if (UIRoot.list[0] != null)
			{
				return UIRoot.list[0];
			}

			Debug.LogWarning("There is no NGUI-UIRoot script in the scene");
			return null;
		}
	}

	/// <summary>
	/// Enables or disables the auto-close function.
	/// The function closeAfterEveryClick must be referenced before the popup object is created because of the condition in NewPopup-Method!
	/// </summary>
	/// <param name="closeAfterEveryClick">the new value of closeAfterEveryClick</param>
	public static void ChangeClosingPopupAfterEveryButtonClick(bool closeAfterEveryClick)
	{
		PopupManager.Instance.closeAfterEveryClick = closeAfterEveryClick;
	}

	/// <summary>
	/// Removes the event when all popups are closed from the manager
	/// </summary>
	public static void ChangeEventPopupClose()
	{
		if (PopupManager.Instance.eventPopupClose != null)
		{
			PopupManager.Instance.eventPopupClose.Clear();
			PopupManager.Instance.eventPopupClose = null;
		}
	}

	/// <summary>
	/// Sets the event to trigger when all popups are closed
	/// <param name="eventPopupClose">a new EventDelegate</param>
	/// </summary>
	public static void ChangeEventPopupClose(EventDelegate eventPopupClose)
	{
		PopupManager.ChangeEventPopupClose();

		PopupManager.Instance.eventPopupClose = eventPopupClose;
	}

	/// <summary>
	/// Removes the event when a popup is opened from the manager
	/// </summary>
	public static void ChangeEventPopupOpen()
	{
		if (PopupManager.Instance.eventPopupOpen != null)
		{
			PopupManager.Instance.eventPopupOpen.Clear();
			PopupManager.Instance.eventPopupOpen = null;
		}
	}

	/// <summary>
	/// Sets the event to trigger when a popup is opened
	/// <param name="eventPopupOpen">a new EventDelegate</param>
	/// </summary>
	public static void ChangeEventPopupOpen(EventDelegate eventPopupOpen)
	{
		PopupManager.ChangeEventPopupOpen();

		PopupManager.Instance.eventPopupOpen = eventPopupOpen;
	}

	/// <summary>
	/// Changes the current position of new spawning Popups
	/// The popup will be spawned 10 pixel offset in the left-down direction of the last Popup in the list
	/// </summary>
	/// <param name="xPos">X Position relative to the screen resolution. Example: 0.5f is dead in the middle of the x-axis</param>
	/// <param name="yPos">Y Position relative to the screen resolution. Example: 0.5f is dead in the middle of the y-axis</param>
	public static void ChangeRegularPosition(float xPos, float yPos)
	{
		// Positions are fractions of half the scaled resolution, so a 1280-wide UI with xPos 0.5
		// gives x = 320.
		PopupManager.Instance.regularPosition = new Vector2(Instance.screenResolution.x * 0.5f * xPos, Instance.screenResolution.y * 0.5f * yPos);
	}

	/// <summary>
	/// Closes the newest popup element in the list
	/// </summary>
	public static void CloseNewestPopup()
	{
		PopupManager.Instance.ClosePopup();
	}

	public static Popup NewLevelUpPopup(string message, string headline, string firstButton)
	{
		var list = new List<PopupButton>();
		list.Add(new PopupButton(firstButton));

		return PopupManager.NewLevelUpPopup(message, headline, list);
	}

	public static Popup NewLevelUpPopup(string message, string headline, List<PopupButton> buttonList)
	{
		return PopupManager.NewPopup(message, headline, buttonList, 1, 0);
	}

	/// <summary>
	/// Creates a new Popup with a button to close
	/// </summary>
	/// <param name="message">the message as a string</param>
	/// <param name="headline">the headline as a string</param>
	/// <param name="buttonText">the text on the button to close the popup</param>
	/// <returns>the new Popup-element</returns>
	public static Popup NewPopup(string message, string headline, string buttonText)
	{
		var list = new List<PopupButton>();
		list.Add(new PopupButton(buttonText));

		return PopupManager.NewPopup(message, headline, list, 0);
	}

	/// <summary>
	/// Creates a new Popup with two buttons to close
	/// </summary>
	/// <param name="message">the message as a string</param>
	/// <param name="headline">the headline as a string</param>
	/// <param name="firstButton">buttonStruct consits of a button text and the method it should trigger. If you do not know how it works, see the documentation</param>
	/// <param name="secondButton">buttonStruct2 consits of a button text and the method it should trigger. If you do not know how it works, see the documentation</param>
	/// <returns>he new Popup-element</returns>
	public static Popup NewPopup(string message, string headline, PopupButton firstButton, PopupButton secondButton)
	{
		var list = new List<PopupButton>();
		list.Add(firstButton);
		list.Add(secondButton);

		return PopupManager.NewPopup(message, headline, list, 0);
	}

	/// <summary>
	/// Creates a new Popup with three buttons to close
	/// </summary>
	/// <param name="message">the message as a string</param>
	/// <param name="headline">the headline as a string</param>
	/// <param name="firstButton">buttonStruct consits of a button text and the method it should trigger. If you do not know how it works, see the documentation</param>
	/// <param name="secondButton">buttonStruct2 consits of a button text and the method it should trigger. If you do not know how it works, see the documentation</param>
	/// <param name="thirdButton">buttonStruct3 consits of a button text and the method it should trigger. If you do not know how it works, see the documentation</param>
	/// <returns>he new Popup-element</returns>
	public static Popup NewPopup(string message, string headline, PopupButton firstButton, PopupButton secondButton, PopupButton thirdButton)
	{
		var list = new List<PopupButton>();
		list.Add(firstButton);
		list.Add(secondButton);
		list.Add(thirdButton);

		return PopupManager.NewPopup(message, headline, list, 0);
	}

	/// <summary>
	/// Creates a new Popup with a button to close
	/// </summary>
	/// <param name="message">the message as a string</param>
	/// <param name="headline">the headline as a string</param>
	/// <param name="currencyCosts">the currency costs shown on the button</param>
	/// <returns>the new Popup-element</returns>
	public static Popup NewPopup(string message, string headline, PopupButton firstButton, int currencyCosts)
	{
		var list = new List<PopupButton>();
		list.Add(firstButton);

		return PopupManager.NewPopup(message, headline, list, currencyCosts);
	}

	/// <summary>
	/// Creates a new Popup with two buttons to close
	/// </summary>
	/// <param name="message">the message as a string</param>
	/// <param name="headline">the headline as a string</param>
	/// <param name="firstButton">the text on the button to activate a method. If you do not know how it works, see the documentation</param>
	/// <param name="secondButton">the text on the button to close the popup</param>
	/// <returns>the new Popup-element</returns>
	public static Popup NewPopup(string message, string headline, PopupButton firstButton, string secondButton)
	{
		var list = new List<PopupButton>();
		list.Add(firstButton);
		list.Add(new PopupButton(secondButton));

		return PopupManager.NewPopup(message, headline, list, 0);
	}

	/// <summary>
	/// Creates a new Popup with a button to close
	/// </summary>
	/// <param name="message">the message as a string</param>
	/// <param name="headline">the headline as a string</param>
	/// <param name="firstButton">buttonStruct consits of a button text and the method it should trigger. If you do not know how it works, see the documentation</param>
	/// <returns>he new Popup-element</returns>
	public static Popup NewPopup(string message, string headline, PopupButton firstButton)
	{
		var list = new List<PopupButton>();
		list.Add(firstButton);

		return PopupManager.NewPopup(message, headline, list, 0);
	}

	/// <summary>
	/// Creates a new Popup
	/// </summary>
	/// <param name="message">the message as a string</param>
	/// <param name="headline">the headline as a string</param>
	/// <param name="buttonList">the list containign the PopupButton objects</param>
	/// <returns>he new Popup-element</returns>
	public static Popup NewPopup(string message, string headline, List<PopupButton> buttonList, int currency)
	{
		return PopupManager.NewPopup(message, headline, buttonList, 0, currency);
	}

	/// <summary>
	/// Creates a new Popup
	/// </summary>
	/// <param name="message">the message as a string</param>
	/// <param name="headline">the headline as a string</param>
	/// <param name="buttonList">the list containign the PopupButton objects</param>
	/// <returns>the new Popup-element</returns>
	public static Popup NewPopup(string message, string headline, List<PopupButton> buttonList, int popupNumber, int currencyCoins)
	{
		// A popup only opens when none is active. Otherwise null is returned and nothing is shown,
		// so callers must handle null.
		if (PopupManager.Instance.ActivePopups.Count == 0 && PopupManager.Instance.IsEverythingValid(Instance.PopupPrefabs[popupNumber]))
		{
			if (!PopupManager.Instance.ScreenDarkener.activeSelf)
			{
				PopupManager.Instance.ScreenDarkener.SetActive(true);
			}

			//Instance is the Prefab, _newObject the clone which gets definitions from the Prefab
			Popup _newObject = Instantiate(PopupManager.Instance.PopupPrefabs[popupNumber]);

			// The popup is added before PositionPopup runs because PositionPopup reads
			// ActivePopups.Count for its offset and depth.
			PopupManager.Instance.ActivePopups.Add(_newObject);

			#region placing
			// Count is always 1 at this point, so the 10-pixel stacking offset is zero and the
			// depth base is Depth + 2.
			Instance.PositionPopup(_newObject);
			#endregion

			#region setting texts
			_newObject.Headline.text = headline;
			_newObject.Label.text = message;

			// Prefab index 0 is the regular popup and 1 is the level-up popup. Other indices set
			// no extra texts.
			switch (popupNumber)
			{
				case 0:
					// The copyable text field is enabled only in debug web player builds.
					// Elsewhere both its collider and the field are turned off.
					if (Application.isWebPlayer && Debug.isDebugBuild)
					{
						_newObject.Copy.enabled = true;
						_newObject.Copy.gameObject.GetComponent<BoxCollider>().enabled = true;
						_newObject.Copy.value = message;
					}
					else
					{
						_newObject.Copy.gameObject.GetComponent<BoxCollider>().enabled = false;
						_newObject.Copy.enabled = false;
					}
					break;

				case 1:
					_newObject.gameObject.GetComponent<LevelUpPopUp>().SetData();
					break;
			}
			#endregion
			
			#region setting buttons

			
			// Elements is sized to the button count here and then filled slot by slot in the loop
			// below.
			_newObject.ButtonGrid.GetComponent<DynamicLayoutCenter>().Elements = new Transform[buttonList.Count];

			int restartIndex = -1;
			for (int i = 0; i < buttonList.Count; i++)
			{
				GameObject _button = UnityEngine.Object.Instantiate(PopupManager.Instance.ButtonPrefab, new Vector3(), new Quaternion()) as GameObject;

				// A button without a target becomes a plain close button, so no extra close
				// delegate is added for it.
				if (buttonList[i].MethodTarget == null)
				{
					buttonList[i].MethodTarget = Instance;
					buttonList[i].MethodName = "ClosePopup";
				}
				else
				{
					// The close delegate is added before the button's own delegate, so the popup
					// is closed before the button's method runs.
					if(PopupManager.Instance.closeAfterEveryClick)
					{
						_button.GetComponent<GenericButton>().ButtonScript.onClick.Add(new EventDelegate(PopupManager.Instance, "ClosePopup"));
					}
				}
				
				_button.GetComponent<GenericButton>().ButtonScript.onClick.Add(buttonList[i].GetEventDelegate());
				// The last button whose method is RestartGame also becomes the action of the close
				// button.
				if (buttonList[i].MethodName.Equals("RestartGame"))
				{
					restartIndex = i;
				}
				// With a coin cost, every button shows the left label plus the currency label and
				// sprite instead of the centred label.
				if (currencyCoins > 0)
				{
					_button.GetComponent<GenericButton>().LabelScript.gameObject.SetActive(false);
					_button.GetComponent<GenericButton>().LabelLeftScript.gameObject.SetActive(true);
					_button.GetComponent<GenericButton>().CurrencyLabelScript.gameObject.SetActive(true);
					_button.GetComponent<GenericButton>().CurrencySpriteScript.gameObject.SetActive(true);

					_button.GetComponent<GenericButton>().CurrencyLabelScript.text = currencyCoins.ToString();
					_button.GetComponent<GenericButton>().LabelLeftScript.text = buttonList[i].Text;
				}
				else
				{
					_button.GetComponent<GenericButton>().LabelScript.gameObject.SetActive(true);
					_button.GetComponent<GenericButton>().LabelLeftScript.gameObject.SetActive(false);
					_button.GetComponent<GenericButton>().CurrencyLabelScript.gameObject.SetActive(false);
					_button.GetComponent<GenericButton>().CurrencySpriteScript.gameObject.SetActive(false);
					_button.GetComponent<GenericButton>().LabelScript.text = buttonList[i].Text;
				}
				
				// The scale and position are reset after parenting so the button keeps its prefab
				// size inside the grid.
				_button.transform.parent = _newObject.ButtonGrid.transform;
				_button.transform.localScale = new Vector3(1, 1, 1);
				_button.transform.localPosition = new Vector3();

				_newObject.ButtonGrid.GetComponent<DynamicLayoutCenter>().Elements[i] = _button.transform;

				_newObject.Buttons.Add(_button);
			}

			//grids and tables need to be repositioned manually
			_newObject.ButtonGrid.GetComponent<DynamicLayoutCenter>().Reposition();

			// With a restart button present, the close button runs the restart instead of just
			// closing.
			if (restartIndex > -1)
			{
				_newObject.CloseButton.onClick.Add(buttonList[restartIndex].GetEventDelegate());
			}
			else
			{
				// During the tutorial the close button gets no action, so the popup can only be
				// left through its buttons.
				if (!Player.SP.CurrentPlayerData.Tutorial.IsTutorial)
				{
					_newObject.CloseButton.onClick.Add(new EventDelegate(PopupManager.Instance, "ClosePopup"));
				}
			}

			// The open event fires only after texts and buttons are set, so handlers see a
			// complete popup.
			if (PopupManager.Instance.eventPopupOpen != null && PopupManager.Instance.eventPopupOpen.isValid)
			{
				PopupManager.Instance.eventPopupOpen.Execute();
			}
			#endregion

			return _newObject;
		}

		return (null);
	}

	/// <summary>
	/// Updates the last Popup's Message
	/// </summary>
	/// <param name="message">new message</param>
	public static void UpdateLastPopup(string message)
	{
		if (PopupManager.Instance.ActivePopups.Count > 0)
		{
			PopupManager.Instance.ActivePopups[PopupManager.Instance.ActivePopups.Count - 1].Label.text = message;
		}
	}

	/// <summary>
	/// Closes the last
	/// </summary>
	public void ClosePopup()
	{
		// This always closes the newest popup. The darkener is hidden only when the list becomes
		// empty.
		if (PopupManager.Instance.ActivePopups.Count > 0)
		{
			this.ClosePopUpById(PopupManager.Instance.ActivePopups.Count - 1);

			if (PopupManager.Instance.ActivePopups.Count == 0 && PopupManager.Instance.ScreenDarkener.activeSelf)
			{
				PopupManager.Instance.ScreenDarkener.SetActive(false);
			}
		}
	}

	private void Awake()
	{
		// The static methods all go through Instance, so they need this Awake to have run first.
		PopupManager.Instance = this;
		this.ActivePopups = new List<Popup>();

		// The darkener starts hidden and is shown again by the first popup.
		PopupManager.Instance.ScreenDarkener.SetActive(false);
	}

	/// <summary>
	/// Closes the popup by its ID in the list
	/// </summary>
	/// <param name="index">the index in the ActivePopUpList</param>
	private void ClosePopUpById(int index)
	{
		Popup capturedPopUp = PopupManager.Instance.ActivePopups[index];

		// The popup is removed from the list before it is destroyed, so the close event sees the
		// updated count.
		PopupManager.Instance.ActivePopups.Remove(capturedPopUp);

		// Level-up popups get their CloseEvent before their object is destroyed.
		if (capturedPopUp.GetComponent<LevelUpPopUp>() != null)
		{

			capturedPopUp.GetComponent<LevelUpPopUp>().CloseEvent();
		}
		Destroy(capturedPopUp.gameObject);

		if (PopupManager.Instance.eventPopupClose != null && PopupManager.Instance.eventPopupClose.isValid)
		{
			PopupManager.Instance.eventPopupClose.Execute();
		}
	}

	/// <summary>
	/// Checks if all touched values are valid
	/// </summary>
	/// <param name="popupPrefab"></param>
	/// <returns></returns>
	private bool IsEverythingValid(Popup popupPrefab)
	{
		if (this.UiRoot != null)
		{
			// Only the prefab's references are checked here, not the clone's.
			if (popupPrefab.BackgroundSprite != null && popupPrefab.Label != null && popupPrefab.Headline != null && popupPrefab.CloseButton != null)
			{
				if (popupPrefab.Buttons != null)
				{
					return (true);
				}

				Debug.LogWarning("You need at least one button in your Popup-Script");
			}
			else
			{
				Debug.LogWarning("You need a Background Sprite and a Label in your Popup-Script");
			}
		}

		return (false);
	}

	/// <summary>
	/// sets the position, depth and parent of the new created popup
	/// </summary>
	/// <param name="popup">the popup to get trimmed</param>
	private void PositionPopup(Popup popup)
	{
		popup.transform.parent = this.transform;
		popup.transform.localScale = new Vector3(1, 1, 1);
		popup.transform.localPosition = new Vector3(this.regularPosition.x - 10 * (PopupManager.Instance.ActivePopups.Count - 1), this.regularPosition.y - 10 * (PopupManager.Instance.ActivePopups.Count - 1), 0);

		// Each popup level reserves two depth steps. For example, Depth 10 with one popup gives a
		// base of 12: close 13, background 14, headline 15, label 20, button sprite 22 and button
		// label 23.
		int depth = this.Depth + (PopupManager.Instance.ActivePopups.Count * 2);
		popup.BackgroundSprite.depth = depth + 2;
		popup.CloseButton.GetComponent<UISprite>().depth = depth + 1;
		popup.Label.depth = depth + 8;
		popup.Headline.depth = depth + 3;
		// This covers only the entries already in Buttons when the popup is positioned, which
		// happens before the loop in NewPopup adds its buttons.
		for (int i = 0; i < popup.Buttons.Count; i++)
		{
			popup.Buttons[i].GetComponent<GenericButton>().LabelScript.depth = depth + 11;
			popup.Buttons[i].GetComponent<GenericButton>().SpriteScript.depth = depth + 10;
		}
	}

	private void SetScreenResolution()
	{
		// The screen is scaled to the UIRoot's active height. For example, a 1920x1080 screen with
		// activeHeight 720 gives a ratio of 0.667 and a size of 1280x720.
		float conversion_ratio = (float)this.UiRoot.activeHeight / (float)Screen.height;
		this.screenResolution.x = Mathf.Ceil((float)Screen.width * conversion_ratio);
		this.screenResolution.y = Mathf.Ceil((float)Screen.height * conversion_ratio);
	}

	private void Start()
	{
		this.SetScreenResolution();
		// This resets to true at Start, so a call made before Start is overwritten.
		this.closeAfterEveryClick = true;
	}

	/// <summary>
	/// The ButtonStruct saves a buttons text and the method it should trigger.
	/// By scripts.MethodName you can reference a specific method, the method should be in scripts.
	/// </summary>
	public class PopupButton
	{
		[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
		public string MethodName;
		[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
		public MonoBehaviour MethodTarget;
		[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
		public string Text;

		/// <summary>
		/// With the default target of null, NewPopup turns the button into a close button.
		/// </summary>
		public PopupButton(string text, MonoBehaviour methodTarget = null, string methodName = "")
		{
			this.Text = text;
			this.MethodTarget = methodTarget;
			this.MethodName = methodName;
		}

		public EventDelegate GetEventDelegate()
		{
			return (new EventDelegate(this.MethodTarget, this.MethodName));
		}
	}
}
