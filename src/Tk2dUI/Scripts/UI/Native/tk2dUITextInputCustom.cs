using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Text input field that uses the touch screen keyboard outside the editor.
/// Input is clipped to the field width and limited to a maximum length.
/// </summary>
[AddComponentMenu("2D Toolkit/UI/tk2dUITextInputCustom")]
[ExecuteInEditMode]
public class tk2dUITextInputCustom : MonoBehaviour 
{
	/// <summary>
	/// The length of the field. Field will not expand until text exceeds field length
	/// </summary>
	public float fieldLength = 1.0f;
	
	/// <summary>
	/// This is the maximum characters the field can contain
	/// </summary>
	public int maxCharacterLength = 30;
	
	/// <summary>
	/// Object that triggers state change and event raise when selected.
	/// Returns null if there isn't one.
	/// Sets it if its not null;
	/// </summary>
	public tk2dUIItem selectionBtn;
	
	/// <summary>
	/// The input label is what is displayed as the input text
	/// </summary>
	public TextMeshController inputLabel;
	
	/// <summary>
	/// The empty display label is what is displayed when there is no text
	/// </summary>
	public TextMeshController emptyDisplayLabel;
	
	/// <summary>
	/// This is displayed when field is not selected
	/// </summary>
	public GameObject unSelectedStateGO;
	
	/// <summary>
	/// This is displayed when field is selected
	/// </summary>
	public GameObject selectedStateGO;
	
	/// <summary>
	/// Position of this object is manipulated to display where the input insersion point is.
	/// </summary>
	public GameObject cursor;
	
	/// <summary>
	/// Do password masking. Masks input with passwordChar
	/// </summary>
	public bool isPasswordField = false;
	
	/// <summary>
	/// Masking character used when isPasswordField is true
	/// </summary>
	public string passwordChar = "*";
	
	/// <summary>
	/// Text that is displayed when there is no input text
	/// </summary>
	public string emptyDisplayText;

	/// <summary>
	/// The name of the method on the designated GameObject to call when the text changes.
	/// </summary>
	public string SendMessageOnTextChangeMethodName = string.Empty;
	
	/// <summary>
	/// Event that is raised when the text changes
	/// </summary>
	public event Action<tk2dUITextInputCustom> OnTextChange;
	
	
	// LayoutItem
	[SerializeField, HideInInspector]
	private tk2dUILayout layoutItem;
	/// <summary>
	/// Moves the OnReshape handler from the old layout to the new one. Assigning the same layout
	/// does nothing, so there is no double subscription.
	/// </summary>
	public tk2dUILayout LayoutItem
	{
		get { return layoutItem; }
		set
		{
			if (layoutItem != value)
			{
				if (layoutItem != null) {
					layoutItem.OnReshape -= LayoutReshaped;
				}
				layoutItem = value;
				if (layoutItem != null) {
					layoutItem.OnReshape += LayoutReshaped;
				}
			}
		}
	}
	
	// Sends messages to GameObject
	public GameObject SendMessageTarget
	{
		get
		{
			if (selectionBtn != null) {
				return selectionBtn.sendMessageTarget;
			}
			return null;
		}
		set
		{
			// Does nothing without a selection button.
			if (selectionBtn != null && selectionBtn.sendMessageTarget != value) {
				selectionBtn.sendMessageTarget = value;
			}
		}
	}
	
	
	bool isSelected = false;
	public bool IsFocus
	{
		get
		{
			return isSelected;
		}
	}


	private string text = string.Empty;
	public string Text
	{
		get
		{
			return text;
		}
		set
		{
			// Values longer than maxCharacterLength are cut to their start. Example: 35 characters
			// with the default 30 keeps the first 30. Setting an equal value skips reformatting
			// entirely.
			if (text != value)
			{
				text = value;
				if (text.Length > maxCharacterLength) {
					text = text.Substring(0, maxCharacterLength);
				}				
				FormatTextForDisplay(text);
				if (isSelected) {
					SetCursorPosition();
				}
			}
		}
	}
	
	/// <summary>
	/// OnEnable runs before Start on first enable, so Start does the first AnyPress subscription.
	/// Later re-enables subscribe in OnEnable instead.
	/// </summary>
	bool wasStartedCalled = false;
	bool wasOnAnyPressEventAttached = false;
	bool listenForKeyboardText = false;
	
	void Awake()
	{
		SetState();
		ShowDisplayText();
	}
	
	void Start()
	{
		wasStartedCalled = true;
		
		if (tk2dUIManager.Instance__NoCreate != null) {
			tk2dUIManager.Instance.OnAnyPress += AnyPress;
		}
		// Marked as attached even when no manager existed, so OnEnable will not retry until the
		// next disable.
		wasOnAnyPressEventAttached = true;
	}
	
	void OnEnable()
	{
		if (wasStartedCalled && !wasOnAnyPressEventAttached)
		{
			if (tk2dUIManager.Instance__NoCreate != null) {
				tk2dUIManager.Instance.OnAnyPress += AnyPress;
			}
		}
		
		if (layoutItem != null) {
			layoutItem.OnReshape += LayoutReshaped;
		}
		// selectionBtn must be assigned; it is used here without a check.
		selectionBtn.OnClick += InputSelected;
	}
	
	void OnDisable()
	{
		if (tk2dUIManager.Instance__NoCreate != null) {
			tk2dUIManager.Instance.OnAnyPress -= AnyPress;
			if (listenForKeyboardText) {
				tk2dUIManager.Instance.OnInputUpdate -= ListenForKeyboardTextUpdate;
			}
		}
		wasOnAnyPressEventAttached = false;
		
		selectionBtn.OnClick -= InputSelected;
		// Cleared so the next selection subscribes to input updates again.
		listenForKeyboardText = false;
		
		if (layoutItem != null) {
			layoutItem.OnReshape -= LayoutReshaped;
		}
	}
	
	/// <summary>
	/// Sets the focus.
	/// </summary>
	public void SetFocus()
	{
		SetFocus(true);
	}
	
	/// <summary>
	/// Sets the focus.
	/// </summary>
	/// <param name='focus'>
	/// If set to <c>true</c> focus.
	/// </param>
	public void SetFocus(bool focus)
	{
		if (!IsFocus && focus)
		{
			InputSelected();
		}
		else if (IsFocus && !focus)
		{
			InputDeselected();
		}
	}
	
	/// <summary>
	/// Password mode repeats the first character of passwordChar, or '*' if that is empty. Leading
	/// characters are then removed until the rendered width fits fieldLength, so the end of the
	/// text stays visible.
	/// </summary>
	protected virtual void FormatTextForDisplay(string modifiedText)
	{
		if (isPasswordField){
			int textLength = modifiedText.Length;
			char passwordChar = this.passwordChar.Length > 0 ? this.passwordChar[0] : '*';
			modifiedText = string.Empty;
			modifiedText = modifiedText.PadRight(textLength, passwordChar);
		}
		
		inputLabel.Text = modifiedText;
		inputLabel.Commit();
		
		
		// This is how to clip text by width
		while (inputLabel.GetComponent<Renderer>().bounds.extents.x * 2 > fieldLength)
		{	
			//delete first character
			modifiedText = modifiedText.Substring(1, modifiedText.Length - 1);
			
			inputLabel.Text = modifiedText;
			inputLabel.Commit();
    	}
	
		// The placeholder shows only when the field is empty and not focused.
		if(modifiedText.Length == 0 && !listenForKeyboardText)
		{
			ShowDisplayText();
		}
		else
		{
			HideDisplayText();
		}
	}

	void ListenForKeyboardTextUpdate()
	{
	}
	
	/// <summary>
	/// Called when input field gets focus
	/// </summary>
	void InputSelected()
	{
		// The placeholder is hidden on focus even when there is no text.
		if (text.Length == 0)
		{
			HideDisplayText();
		}
	
		isSelected = true;
		
		// Guard against subscribing a second time while already listening.
		if (!listenForKeyboardText) 
		{
			tk2dUIManager.Instance.OnInputUpdate += ListenForKeyboardTextUpdate;
		}
		listenForKeyboardText = true;
		SetState();
		SetCursorPosition();
		
		// No touch keyboard is opened in the Windows or macOS editor.
		if(Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
		{
			TouchScreenKeyboard.hideInput = false;
			keyboard = TouchScreenKeyboard.Open(text);
			StartCoroutine(TouchScreenKeyboardLoop());
		}
	}
	
	private TouchScreenKeyboard keyboard;
	/// <summary>
	/// Each frame while the keyboard is open, its text is copied into Text and OnTextChange is
	/// raised. After it closes, the final text is synced once more and focus is dropped if still
	/// held.
	/// </summary>
	private IEnumerator TouchScreenKeyboardLoop()
	{
		while(keyboard!=null && !keyboard.done && keyboard.active)
		{
			if (Text!=keyboard.text && keyboard.text != Text)
			{	
				this.Text = keyboard.text;
				
				if (OnTextChange != null) {
					OnTextChange(this);
				}
			}
			yield return null;
		}
		if (keyboard!= null && Text!=keyboard.text)
		{	
			this.Text = keyboard.text;
				
			if (OnTextChange != null) {
				OnTextChange(this);
			}
		}
		
		if (isSelected) {
			InputDeselected();
		}
	}
	
	/// <summary>
	/// Called when input field kills focus
	/// </summary>
	void InputDeselected()
	{
		if (text.Length == 0)
		{
			ShowDisplayText();
		}

		isSelected = false;
		
		if (listenForKeyboardText)
		{
			tk2dUIManager.Instance.OnInputUpdate -= ListenForKeyboardTextUpdate;
		}
		listenForKeyboardText = false;
		SetState();
		
		// Closes a still-open keyboard. Nulling it ends the coroutine loop on its next check.
		if (keyboard!=null && !keyboard.done)
		{
			keyboard.active = false;
		}
		keyboard = null;
	}
	
	/// <summary>
	/// This is called when button release event is called.
	/// If this button isnt the currently selected item this kills focus.
	/// </summary>
	void AnyPress()
	{
		/// don't deselect the virtual keyboard
		if (isSelected && tk2dUIManager.Instance.PressedUIItem != selectionBtn)
		{
			// A press on any item other than the selection button removes focus.
			InputDeselected();
		}
	}
	
	/// <summary>
	/// Sets state of input field
	/// </summary>
	void SetState()
	{
		tk2dUIBaseItemControl.ChangeGameObjectActiveStateWithNullCheck(unSelectedStateGO, !isSelected);
		tk2dUIBaseItemControl.ChangeGameObjectActiveStateWithNullCheck(selectedStateGO, isSelected);
		tk2dUIBaseItemControl.ChangeGameObjectActiveState(cursor, isSelected);
	}
	
	/// <summary>
	/// Moves the cursor to the correct position based on the size of the input text
	/// </summary>
	void SetCursorPosition()
	{
		// The cursor goes at the label's x plus its width: full width right for left anchors, full
		// width left for right anchors, half width for centered. Example: extents 0.5 with a left
		// anchor gives x + (0.5 + 0.002) * 2 = x + 1.004.
		float directionRightLeft = 1;
		float cursorX = 0.002f;
		// check left or right align
		
		if (inputLabel.TextMesh.anchor == TextAnchor.LowerLeft || inputLabel.TextMesh.anchor == TextAnchor.MiddleLeft || inputLabel.TextMesh.anchor == TextAnchor.UpperLeft)
		{
			directionRightLeft = 2;
		}
		else if (inputLabel.TextMesh.anchor == TextAnchor.LowerRight || inputLabel.TextMesh.anchor == TextAnchor.MiddleRight || inputLabel.TextMesh.anchor == TextAnchor.UpperRight)
		{
			directionRightLeft = -2;
			cursorX = 0.012f;
		}
		
		/// Move the cusor
		
		cursor.transform.localPosition = new Vector3(inputLabel.transform.localPosition.x + 
			(
				(inputLabel.GetComponent<Renderer>().bounds.extents.x + cursorX)	*
				directionRightLeft
			), 
				cursor.transform.localPosition.y, 
				cursor.transform.localPosition.z);
	}

	/// <summary>
	/// Displays Empty Display Label
	/// </summary>
	
	protected virtual void ShowDisplayText()
	{
		// The flag starts false, so the first call from Awake always applies.
		if (!isDisplayTextShown)	/// only change it's state once
		{
			isDisplayTextShown = true;
			
			if (emptyDisplayLabel != null) 
			{
				emptyDisplayLabel.Text = emptyDisplayText;
				emptyDisplayLabel.Commit();
				tk2dUIBaseItemControl.ChangeGameObjectActiveState(emptyDisplayLabel.gameObject, true);
			}

			tk2dUIBaseItemControl.ChangeGameObjectActiveState(inputLabel.gameObject, false);
		}
		
	}
	
	/// <summary>
	/// Hides the Empty Display Label
	/// </summary>
	
	bool isDisplayTextShown = false;
	private void HideDisplayText()
	{
		if (isDisplayTextShown)		/// change it's state only once
		{
			isDisplayTextShown = false;
			if (emptyDisplayLabel != null)
			{
				tk2dUIBaseItemControl.ChangeGameObjectActiveStateWithNullCheck(emptyDisplayLabel.gameObject, false);
			}
			tk2dUIBaseItemControl.ChangeGameObjectActiveState(inputLabel.gameObject, true);
		}
	}

	/// <summary>
	/// The field grows by the change in layout width. Example: dMin.x -0.1 and dMax.x 0.2 add 0.3.
	/// The backing field is cleared first so the Text setter sees a change and clips the text
	/// again.
	/// </summary>
	private void LayoutReshaped(Vector3 dMin, Vector3 dMax)
	{
		fieldLength += dMax.x - dMin.x;
		string tempText = text;
		text = string.Empty;
		Text = tempText;
	}
}
