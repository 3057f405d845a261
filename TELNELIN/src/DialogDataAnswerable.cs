/*
 * Marks a dialog entry as the answerable kind when it is constructed.
 */
using UnityEngine;

[System.Serializable]
public class DialogDataAnswerable : DialogDataEntry {
	
	public DialogDataAnswerable() : base() {
		m_dialogType = DialogType.Answerable;
	}
}
