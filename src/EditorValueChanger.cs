/*
 * Nudges the number in an input field up or down by MapMaster's step value, then asks MapMaster to
 * reapply the transform.
 */
using UnityEngine;

using UnityEngine.UI;

public class EditorValueChanger : MonoBehaviour
{
	public bool Additive;
	public InputField IF;
	public MapMaster MS;

	public void ChangeValue()
	{
		// Text that does not parse leaves value at 0, so the step starts from zero.
		float.TryParse(IF.text, out float value);
		if (Additive)
		{
			value += MS.valueChanger;
		}
		else
		{
			value -= MS.valueChanger;
		}
		IF.text = value.ToString();
		MS.UpdateTransform();
	}


}
