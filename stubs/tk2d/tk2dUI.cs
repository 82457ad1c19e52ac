// Stand-in for the 2D Toolkit's UI widgets: text input, scrollbar, progress bar, clickable item, drop-down menu.
using UnityEngine;

public class tk2dUITextInput : MonoBehaviour
{
	public string Text = "";
}

public class tk2dUIScrollbar : MonoBehaviour
{
	public float Value;
}

public class tk2dUIProgressBar : MonoBehaviour
{
	public float Value;
}

public class tk2dUIDropDownMenu : MonoBehaviour
{
	public tk2dTextMesh selectedTextMesh;
}

public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";

	// What a click does: sends the click message to the target (this object when unset).
	public void SimulateClick()
	{
		if (string.IsNullOrEmpty(SendMessageOnClickMethodName))
			return;
		GameObject target = sendMessageTarget != null ? sendMessageTarget : gameObject;
		target.SendMessage(SendMessageOnClickMethodName, null, SendMessageOptions.DontRequireReceiver);
	}
}
