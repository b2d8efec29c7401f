// Stand-in for Unity's uGUI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems; Unity
// can't be had here): components keep their state, text changes are printed one line each, and a
// button's onClick runs its listeners when the host clicks it.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction a) { listeners.Add(a); }
		public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
	}

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> a) { listeners.Add(a); }
		public void Invoke(T0 v) { foreach (var l in listeners.ToArray()) l(v); }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : EventSystems.UIBehaviour
	{
		public Color color = Color.white;
	}
	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		string _text = "";
		public string text { get { return _text; } set { value = value ?? ""; if (value != _text) { _text = value; TextOut.Changed(this, value); } } }
	}

	public class Image : MaskableGraphic { }
	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	public class Selectable : EventSystems.UIBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		internal override void AfterClone(Component source) { onClick = new ButtonClickedEvent(); }
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool on;
		public bool isOn { get { return on; } set { if (on != value) { on = value; onValueChanged.Invoke(value); } } }
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		/// <summary>
		/// minValue and maxValue are plain fields here, so changing them leaves value unclamped
		/// until it is next set, unlike Unity, where setting either re-clamps value.
		/// </summary>
		public float minValue;
		public float maxValue = 1;
		float v;
		public float value { get { return v; } set { value = Mathf.Clamp(value, minValue, maxValue); if (v != value) { v = value; onValueChanged.Invoke(value); } } }
	}

	public class Scrollbar : Selectable
	{
		public class ScrollEvent : UnityEvent<float> { }
		public ScrollEvent onValueChanged = new ScrollEvent();
		float v;
		public float value { get { return v; } set { value = Mathf.Clamp01(value); if (v != value) { v = value; onValueChanged.Invoke(value); } } }
	}

	public class InputField : Selectable
	{
		public int characterLimit;
		public Text textComponent;
		string _text = "";
		public string text
		{
			get { return _text; }
			// Setting text raises no change event in this stub, unlike Unity's InputField, whose
			// onValueChanged fires whenever the text changes.
			set
			{
				value = value ?? "";
				if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
				if (value == _text) return;
				_text = value;
				if (textComponent != null) textComponent.text = value;
				else TextOut.Changed(this, value);
			}
		}
	}
}
