/*
 * Draws an immediate-mode selectable list with GUILayout, called from OnGUI once per event. Each
 * call reserves a row per item, handles a mouse press on a row, and draws the rows on repaint. The
 * caller must keep the returned index and pass it back on the next call. The shorter overloads
 * supply the skin's "List Item" style and no double-click callback.
 */
using UnityEngine;
	
public class GUILayoutx {
 
	public delegate void DoubleClickCallback (int index);
	
	public static int SelectionList (int selected, GUIContent[] list)
	{
		return SelectionList(selected, list, "List Item", null);
	}
	
	public static int SelectionList (int selected, GUIContent[] list, GUIStyle elementStyle)
	{
		return SelectionList(selected, list, elementStyle, null);
	}
	
	public static int SelectionList (int selected, GUIContent[] list, DoubleClickCallback callback)
	{
		return SelectionList(selected, list, "List Item", callback);
	}
	
	public static int SelectionList (int selected, GUIContent[] list, GUIStyle elementStyle, DoubleClickCallback callback) {
		for (int i = 0; i < list.Length; i++) {
			Rect r = GUILayoutUtility.GetRect(list[i], elementStyle);
			bool pressed = r.Contains(Event.current.mousePosition);
			// A single click selects the row and a double click calls the callback with its index.
			// Use marks the event consumed so later controls ignore it. Without a callback, a
			// double click does nothing beyond the first click's selection.
			if (pressed && Event.current.type == EventType.MouseDown && Event.current.clickCount == 1) {
				selected = i;
				Event.current.Use();
			} else if (pressed && callback != null && Event.current.type == EventType.MouseDown && Event.current.clickCount == 2) {
				callback (i);
				Event.current.Use();
			} else if (Event.current.type == EventType.Repaint) {
				// A row under the mouse draws as hovered and the row matching selected draws as
				// on; an out-of-range selected highlights none.
				elementStyle.Draw(r, list[i], pressed, false, i == selected, false);
			}
		}
		// An empty list returns selected unchanged.
		return selected;
	}

	public static int SelectionList (int selected, string[] list)
	{
		return SelectionList(selected, list, "List Item", null);
	}
	
	public static int SelectionList (int selected, string[] list, GUIStyle elementStyle, DoubleClickCallback callback) {
		for (int i = 0; i < list.Length; i++) {
			Rect r = GUILayoutUtility.GetRect(new GUIContent(list[i]), elementStyle);
			bool pressed = r.Contains(Event.current.mousePosition);
			if (pressed && Event.current.type == EventType.MouseDown && Event.current.clickCount == 1) {
				selected = i;
				Event.current.Use();
			} else if (pressed && callback != null && Event.current.type == EventType.MouseDown && Event.current.clickCount == 2) {
				callback (i);
				Event.current.Use();
			} else if (Event.current.type == EventType.Repaint) {
				elementStyle.Draw(r, list[i], pressed, false, i == selected, false);
			}
		}
		return selected;
	}

	public static int SelectionList (int selected, string[] list, DoubleClickCallback callback)
	{
		return SelectionList(selected, list, "List Item", callback);
	}
	
	public static int SelectionList (int selected, string[] list, GUIStyle elementStyle)
	{
		return SelectionList(selected, list, elementStyle, null);
	}
	
}
